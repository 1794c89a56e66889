<%@ Page Language="C#" AutoEventWireup="true" Inherits="Appform.m.ajx.del" %>
