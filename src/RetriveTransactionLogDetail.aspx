<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="RetriveTransactionLogDetail.aspx.cs" Inherits="FrontEnd_RetriveTransactionLogDetail" %>
