<%@ Page Language="C#" AutoEventWireup="true" Inherits="ajax_xiujia_op" %>
