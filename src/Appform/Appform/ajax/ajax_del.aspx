<%@ Page Language="C#" AutoEventWireup="true" Inherits="Appform.Appform.ajax.ajax_del" %>
