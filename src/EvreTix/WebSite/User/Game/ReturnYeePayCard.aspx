<%@ Page Language="C#" AutoEventWireup="true" CodeFile="ReturnYeePayCard.aspx.cs" Inherits="User_Game_ReturnYeePayCard" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>支付结果</title>
</head>
<body>
    <p>支付平台：<asp:Label ID="LblPlat" runat="server" /></p>
    <p>订单号：<asp:Label ID="LblPayNum" runat="server" /></p>
    <p>金额：<asp:Label ID="LblMoney" runat="server" /></p>
    <p>状态：<asp:Label ID="LblStatus" runat="server" /></p>
</body>
</html>
