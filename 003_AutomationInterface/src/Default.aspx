<%@ Page Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.Default" %>
