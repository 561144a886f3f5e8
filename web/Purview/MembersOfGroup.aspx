<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Purview.MembersOfGroup" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>组成员</title>
</head>
<body>
    <h3>组 <%= HttpUtility.HtmlEncode(GroupCode) %> 的<%= tip %>（<%= HttpUtility.HtmlEncode(code) %> <%= HttpUtility.HtmlEncode(name) %>）</h3>
    <p>组<%= isTheGroupHasThePurview == 1 ? "拥有" : "没有" %>此权限；共 <%= allCount %> 人</p>
    <table id="list"><tr><th>人员</th><th>继承</th><th>个人自定义</th></tr></table>
    <script>
        var data = <%= json %>;
        var t = document.getElementById('list');
        for (var i = 0; i < data.list.length; i++) {
            var u = data.list[i], r = t.insertRow(-1);
            r.insertCell(-1).textContent = u.username;
            r.insertCell(-1).textContent = u.isInherit == '1' ? '是' : '否';
            r.insertCell(-1).textContent = u.userDefinedFlag == '1' ? '授予' : (u.userDefinedFlag == '0' ? '收回' : '');
        }
    </script>
</body>
</html>
