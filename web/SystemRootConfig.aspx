<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.SystemRootConfig" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>连接配置</title>
</head>
<body>
    <h3>系统根地址（地址中的 &lt;KEY&gt;）</h3>
    <table border="1" cellspacing="0" cellpadding="3">
        <thead><tr><th>键</th><th>名称</th><th>地址</th><th>默认地址</th></tr></thead>
        <tbody>
        <asp:Repeater ID="rpList" runat="server">
            <ItemTemplate>
                <tr><td><%# Server.HtmlEncode(Eval("Key") + "") %></td>
                    <td><%# Server.HtmlEncode(Eval("Name") + "") %></td>
                    <td><input type="text" size="50" class="rootUrl" key="<%# Server.HtmlEncode(Eval("Key") + "") %>" value="<%# Server.HtmlEncode(nvc[Eval("Key") + ""] + "") %>" /></td>
                    <td><%# Server.HtmlEncode(Eval("Url") + "") %></td></tr>
            </ItemTemplate>
        </asp:Repeater>
        </tbody>
    </table>
    <p><input type="button" id="btnSave" value="保存" onclick="save();" />
       <input type="button" id="btnDefault" value="恢复默认" onclick="restore();" /> <span id="msg"></span></p>
    <script type="text/javascript">
        var template = '<roots>\n\
<%= template %></roots>';
        var defaultConfig = {};
        <%= defaultConfig %>
        function post(action, body) {
            var xhr = new XMLHttpRequest();
            xhr.open('POST', '/Handler/Default.ashx?action=' + action, true);
            xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            xhr.onreadystatechange = function () { if (xhr.readyState == 4) document.getElementById('msg').innerHTML = xhr.responseText; };
            xhr.send(body);
        }
        function xmlAttr(s) { return s.replace(/&/g, '&amp;').replace(/"/g, '&quot;').replace(/</g, '&lt;'); }
        // 把模板中的 [KEY] 换成输入的地址（空时用默认地址），存为本人的 SystemRoot 配置
        function save() {
            var inputs = document.getElementsByTagName('input'), config = template;
            for (var i = 0; i < inputs.length; i++) {
                var key = inputs[i].getAttribute('key');
                if (!key) continue;
                config = config.split('[' + key + ']').join(xmlAttr(inputs[i].value || defaultConfig[key] || ''));
            }
            post('SaveSystemConfig', 'config=' + encodeURIComponent(config));
        }
        function restore() {
            post('DeleteSystemConfig', 'key=SystemRoot');
            var inputs = document.getElementsByTagName('input');
            for (var i = 0; i < inputs.length; i++) {
                var key = inputs[i].getAttribute('key');
                if (key) inputs[i].value = defaultConfig[key] || '';
            }
        }
    </script>
</body>
</html>
