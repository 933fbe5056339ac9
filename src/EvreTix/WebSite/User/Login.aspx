<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Login.aspx.cs" Inherits="User_Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>登录</title>
</head>
<body>
    <form id="form1" runat="server">
    <p>用户名 <asp:TextBox ID="TxtUserName" runat="server" /></p>
    <p>密码 <asp:TextBox ID="TxtPassword" runat="server" TextMode="Password" /></p>
    <p><asp:Button ID="BtnLogin" runat="server" Text="登录" OnClick="BtnLogin_Click" /> <asp:Label ID="LblMessage" runat="server" /></p>
    </form>
</body>
</html>
