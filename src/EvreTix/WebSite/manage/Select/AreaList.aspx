<%@ Page Language="C#" AutoEventWireup="true" CodeFile="AreaList.aspx.cs" Inherits="manage_Select_AreaList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>分区列表</title>
</head>
<body>
    <form id="form1" runat="server">
    <h2><%= gameName %> 的分区</h2>
    <asp:GridView ID="gvCard" runat="server" AutoGenerateColumns="false">
        <Columns>
            <asp:BoundField DataField="AreaID" HeaderText="分区ID" />
            <asp:BoundField DataField="AreaName" HeaderText="分区名称" />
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
