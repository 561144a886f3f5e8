<%@ Page Language="C#" AutoEventWireup="true" Inherits="Email_mytemplate" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>我的邮件模板</title>
</head>
<body>
    <h3>我的邮件模板</h3>
    <p>双击模板查看其内容。</p>
    <div id="list"><asp:Literal ID="ltList" runat="server" /></div>
    <div id="content"></div>
    <script type="text/javascript">
        function get(url, callback) {
            var xhr = new XMLHttpRequest();
            xhr.open("GET", url + "&_=" + new Date().getTime(), true);
            xhr.onreadystatechange = function () {
                if (xhr.readyState == 4) callback(xhr.status == 200 ? xhr.responseText : null);
            };
            xhr.send(null);
        }
        function select_item(id, box) {
            get("mytemplate.aspx?act=GetContent&id=" + id, function (html) {
                if (html == null) return;
                if (window.opener && window.opener.document.getElementById("邮件内容")) {
                    window.opener.document.getElementById("邮件内容").value = html;
                    window.close();
                } else {
                    document.getElementById("content").innerHTML = html;
                }
            });
        }
        function del_item(id, link, question) {
            if (!confirm(question)) return;
            get("mytemplate.aspx?act=del&id=" + id, function (text) {
                if (text === "") link.parentNode.parentNode.parentNode.removeChild(link.parentNode.parentNode);
                else alert(text || "删除失败");
            });
        }
    </script>
</body>
</html>
