<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Default" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>工作台</title>
</head>
<body class="<%= Style %>">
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
    <div id="msgTip"></div>
    <div id="welcome"></div>
    <div>新闻：<span id="news"></span> <a href="javascript:;" onclick="welcome('getNews', 'news')">刷新</a></div>
    <div>导航：<span id="quickMenu"></span> <a href="javascript:;" onclick="welcome('getQuickMenu', 'quickMenu')">刷新</a></div>
    <div>工作：<span id="work"></span></div>
    <div>订阅：<span id="rss"></span></div>
    <div><a href="javascript:;" onclick="welcome('getKnowledge', 'welcome')">知识中心</a></div>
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
        // 欢迎信息（Welcome 处理程序）：知识中心、新闻、导航、工作、订阅
        function welcome(action, id) {
            var xhr = new XMLHttpRequest();
            xhr.open('GET', '/Handler/Welcome.ashx?action=' + action, true);
            xhr.onreadystatechange = function () { if (xhr.readyState == 4) document.getElementById(id).innerHTML = xhr.responseText; };
            xhr.send();
        }
        welcome('readm_1', 'welcome'); welcome('readm_2', 'news'); welcome('readm_3', 'quickMenu'); welcome('readm_4', 'work'); welcome('readRSS', 'rss');
        // 消息提示：列出新的提示，打开一条时标为已查看
        var shownTips = [];
        function getMsgTip() {
            post('GetMsgTip', { form: 'msgids=' + shownTips.join(',') }, function (text) {
                var tips = text ? eval(text) : {};
                for (var id in tips) {
                    shownTips.push(id);
                    var a = document.createElement('a');
                    a.href = tips[id].url; a.target = 'mf0'; a.title = tips[id].content; a.setAttribute('msgid', id);
                    a.appendChild(document.createTextNode((tips[id].title || tips[id].content) + '（' + tips[id].rectime + '）'));
                    a.onclick = function () { post('SetMsgViewed', { form: 'msgid=' + this.getAttribute('msgid') }); this.parentNode.removeChild(this); };
                    document.getElementById('msgTip').appendChild(a);
                }
            });
        }
        getMsgTip(); setInterval(getMsgTip, 60000);
        // 记下最后点击的菜单，并作为本系统的快速启动菜单保存
        function setLastClickMenu(code) {
            post('setLastClickMenu', { query: '&MenuCode=' + code });
            var sys = code.substring(0, 3), value = [];
            (quickStartMenu['_' + sys] = quickStartMenu['_' + sys] || { adminMenu: '' }).commonMenu = code;
            for (var k in quickStartMenu) if (k.length == 4) value.push(k.substring(1) + '|' + quickStartMenu[k].commonMenu + '/' + quickStartMenu[k].adminMenu);
            post('SaveUserQuickStartMenu', { form: 'value=' + encodeURIComponent(value.join('*')) + '&lastSystemCode=' + sys });
        }
        // 风格选择：保存后下次打开工作台仍用它
        function setCss(style) {
            post('setCss', { query: '&StyleCss=' + encodeURIComponent(style) }, function (r) { if (r == '1') document.body.className = style; });
        }
        function showThumbnail(el, style) { } function hideThumbnail(style) { } function EditLang(el, key) { }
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
