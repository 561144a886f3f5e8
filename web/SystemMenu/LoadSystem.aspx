<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.SystemMenu.LoadSystem" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>选择系统</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="lblTitle" runat="server" Text="请选择要进入的系统"></asp:Label></h3>
        <ul id="systemList">
            <asp:Repeater ID="repeater" runat="server">
                <ItemTemplate>
                    <li><a href="javascript:;" onclick="selectItem(this);" code="<%# Server.HtmlEncode(Eval("MenuCode") + "") %>"><%# Server.HtmlEncode(Eval("MenuName") + "") %></a></li>
                </ItemTemplate>
            </asp:Repeater>
        </ul>
        <p id="back" style="display:none"><a href="LoadSystem.aspx">返回系统列表</a></p>
    </form>
    <script type="text/javascript">
        var systemCode = /[?&]SystemCode=([^&]*)/i.exec(location.search);
        systemCode = systemCode ? decodeURIComponent(systemCode[1]) : "";
        if (systemCode) document.getElementById("back").style.display = "";
        // 选系统：列出它的子菜单；选子菜单：交给打开本页的窗口（有 selectMenu 时），否则返回编码
        function selectItem(a) {
            var code = a.getAttribute("code");
            var name = a.textContent || a.innerText;
            if (!systemCode) {
                location.href = "LoadSystem.aspx?SystemCode=" + encodeURIComponent(code);
                return;
            }
            var w = window.opener || (window.parent != window ? window.parent : null);
            if (w && typeof w.selectMenu == "function") {
                w.selectMenu(code, name);
            } else {
                window.returnValue = code;
                alert(name + "（" + code + "）");
            }
        }
    </script>
</body>
</html>
