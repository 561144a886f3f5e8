<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Default" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>工作台</title>
</head>
<body>
    <div id="banner_text" runat="server"></div>
    <div id="UserInfoView" runat="server"></div>
    <div id="CssSelect" runat="server"></div>
    <div id="systemMenu" runat="server"></div>
    <h2 id="menuTitle" runat="server"></h2>
    <div id="SwithBtn" runat="server"></div>
    <div id="MenuList" runat="server"></div>
    <input type="hidden" id="helpcode" runat="server" />
    <input type="hidden" id="menuname" runat="server" />
    <input type="hidden" id="iNowSysCode" runat="server" />
    <input type="hidden" id="LastClickMenu" runat="server" />
    <div id="welcome"></div>
    <iframe id="mf0" name="mf0" runat="server" src="/mydesk.aspx" style="width:100%;height:600px;border:0"></iframe>
    <script type="text/javascript">
        var quickStartMenu = { <%= UserQuickStartMenu.ToString() %> _: {} };
        function post(action, body, done) {
            var xhr = new XMLHttpRequest();
            xhr.open('POST', '/Handler/Default.ashx?action=' + action + (body.query || ''), true);
            xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            xhr.onreadystatechange = function () { if (xhr.readyState == 4 && done) done(xhr.responseText); };
            xhr.send(body.form || '');
        }
        // 切换系统：取该系统的菜单
        function Createmenu(code) {
            post('Createmenu', { query: '&Systemid=' + code, form: 'menuType=0' }, function (html) {
                document.getElementById('<%= MenuList.ClientID %>').innerHTML = html;
                document.getElementById('<%= iNowSysCode.ClientID %>').value = code;
            });
            post('SaveLastSystem', { form: 'SystemID=' + code });
        }
        function Createmenu2(code) { Createmenu(code); }
        // 欢迎信息（Welcome 处理程序）
        (function () {
            var xhr = new XMLHttpRequest();
            xhr.open('GET', '/Handler/Welcome.ashx?action=readm_1', true);
            xhr.onreadystatechange = function () { if (xhr.readyState == 4) document.getElementById('welcome').innerHTML = xhr.responseText; };
            xhr.send();
        })();
        function setLastClickMenu(code) { post('setLastClickMenu', { query: '&MenuCode=' + code }); }
        function showMenu1(code) { }
        function GetSubMenuConent(code, type) {
            post('GetSubMenuConent', { query: '&MenuCode=' + code + '&MenuType=' + type }, function (html) {
                document.getElementById('sub' + code).innerHTML = html;
            });
        }
        function Mov(n, id) { } function Mot(id) { }
        function showHiddenSys(el, n) { document.getElementById('hiddenSys').style.display = n == 1 ? 'block' : 'none'; }
        function showHiddenExit(el, n) { document.getElementById('hiddenExit').style.display = n == 1 ? 'block' : 'none'; }
        function OverExitItem(el, s) { }
        function SetMenu() { document.getElementById('<%= mf0.ClientID %>').src = '/SystemOrder.aspx'; }
        function SetSystemRootConfig() { document.getElementById('<%= mf0.ClientID %>').src = '/SystemRootConfig.aspx'; }
        function OpenLogoutWin(name) {
            if (!confirm(name + '，确定退出登录吗？')) return;
            post('logout', {}, function () { location.href = '/Login.aspx'; });
        }
    </script>
</body>
</html>
