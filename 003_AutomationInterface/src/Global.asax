<%@ Application Inherits="Automation.Interface.ApplicationEvents" Language="C#" %>
