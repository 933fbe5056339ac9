<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Payment.aspx.cs" Inherits="EvreTix.WebSite.User.Payment" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>充值记录</title>
</head>
<body>
    <form id="form1" runat="server">
    <p>
        分区 <asp:DropDownList ID="Area" runat="server" DataTextField="AreaName" DataValueField="AreaID" />
        游戏账号 <asp:TextBox ID="GameNum" runat="server" />
        支付方式 <asp:DropDownList ID="payPlat" runat="server" DataTextField="PayPlatName" DataValueField="PayPlatID" />
        从 <asp:TextBox ID="startDate" runat="server" /> 到 <asp:TextBox ID="endDate" runat="server" />
        <asp:Button ID="search" runat="server" Text="搜索" OnClick="search_Click" />
    </p>
    <asp:GridView ID="gvCard" runat="server" AutoGenerateColumns="false">
        <Columns>
            <asp:BoundField DataField="PayNum" HeaderText="订单号" />
            <asp:BoundField DataField="AreaName" HeaderText="分区" />
            <asp:BoundField DataField="GameUser" HeaderText="游戏账号" />
            <asp:BoundField DataField="Money" HeaderText="金额" />
            <asp:BoundField DataField="PayTime" HeaderText="充值时间" />
            <asp:TemplateField HeaderText="卡号"><ItemTemplate><%# GetCardNum(Eval("CardNum").ToString()) %></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="状态"><ItemTemplate><%# GetResult(Eval("Status").ToString(), Eval("IsSend").ToString(), Eval("IsChange").ToString()) %></ItemTemplate></asp:TemplateField>
        </Columns>
    </asp:GridView>
    <p>
        共 <asp:Label ID="Allnum" runat="server" /> 条，每页 <asp:Label ID="pagess" runat="server" /> 条，
        第 <asp:Label ID="Nowpage" runat="server" /> / <asp:Label ID="PageSize" runat="server" /> 页
        <asp:Label ID="Toppage" runat="server" /> <asp:Label ID="Nextpage" runat="server" />
        <asp:Label ID="Downpage" runat="server" /> <asp:Label ID="Endpage" runat="server" />
        转到 <asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged" /> 页
    </p>
    </form>
</body>
</html>
