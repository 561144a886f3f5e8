<%@ Page Language="C#" AutoEventWireup="true" Inherits="ASP.zxtd_leaderbonusrule" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>导师奖金规则</title>
</head>
<body>
    <h3>导师奖金规则</h3>
    <p>销售提成比例：<asp:Label ID="lblTichenProportion" runat="server" />，领导奖金比例 <asp:Label ID="lblLeaderBonusLowest" runat="server" /> 至 <asp:Label ID="lblLeaderBonusHighest" runat="server" />
       <asp:Label ID="lblPriceType" runat="server" /></p>
    <table border="1" cellspacing="0" cellpadding="2">
        <tr><th>下级销售额</th><th>上级奖金比例</th><th>领导奖金</th><th>备注</th></tr>
        <asp:Literal ID="ltBonusRule" runat="server" />
    </table>
    <h4>一、你有 <%= Dn %> 个直接下级，各自销售 <%= Sn %> 元</h4>
    <p>你的团队销售：<asp:Literal ID="ltSS1" runat="server" /></p>
    <p>你的收入：<asp:Literal ID="ltIncome1" runat="server" /></p>
    <h4>二、你的直接下级 <%= SubMember_U %> 又各有 <%= Dn %> 个下级</h4>
    <asp:Literal ID="ltTS2" runat="server" /><br style="clear:both" />
    <p>你的团队销售：<asp:Literal ID="ltSS2" runat="server" /></p>
    <p>你的收入：<asp:Literal ID="ltIncome2" runat="server" /></p>
    <h4>三、你的团队成员 <asp:Label ID="lblTeamMember" runat="server" /> 再各有下级</h4>
    <asp:Literal ID="ltTS3" runat="server" /><br style="clear:both" />
    <p>你的团队销售：<asp:Literal ID="ltSS3" runat="server" /></p>
    <p>你的收入：<asp:Literal ID="ltIncome3" runat="server" /></p>
</body>
</html>
