// Client script of the main pages. A popup's RadWindow calls one of these when it closes
// (OnClientClose), and each asks the page for the AJAX request its code waits for.
function ConfirmTrue() { ajaxRequest('ConfirmTrue'); }
function ConfirmClose() { ajaxRequest('ConfirmClose'); }
function RefreshChild() { ajaxRequest('RefreshChild'); }
