<%@ Page Language="C#" AutoEventWireup="true" Inherits="Appform.Admin.ajax.DelCache" %>
