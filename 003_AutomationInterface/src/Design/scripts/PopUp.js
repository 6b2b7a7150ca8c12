// Client script of the popups. CloseOnSubmit closes the RadWindow that shows the popup, whose
// OnClientClose handler then refreshes the parent page; the Open... functions ask the parent page
// for the AJAX request that opens its other window.
function GetRadWindow() { return window.frameElement ? window.frameElement.radWindow : null; }
function CloseOnSubmit() { var w = GetRadWindow(); if (w) w.close(); }
function OpenRunInputOutput(argument) { parent.ajaxRequest(argument); }
function OpenTriggerWindow(argument) { parent.ajaxRequest(argument); }
function OpenPickListWindow(argument) { parent.ajaxRequest(argument); }
