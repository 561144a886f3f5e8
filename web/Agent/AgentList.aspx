<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Agent.AgentList" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>我的代理</title>
    <script src="/Lib/Script/ViewRepeater.js"></script>
</head>
<body>
    <h3>我的代理人</h3>
    <div id="agentPanel" runat="server"></div>
    <p>
        添加代理人（人员编号）：<input type="text" id="newAgentID" />
        <input type="button" value="添加" onclick="AddAgent()" />
        <a href="changeagent.aspx">切换代理身份</a>
    </p>
    <div id="editBox" style="display: none">
        代理人 <span id="editName"></span>：
        开始 <input type="text" id="BeginTime" placeholder="yyyy-MM-dd HH:mm" />
        结束 <input type="text" id="EndTime" placeholder="yyyy-MM-dd HH:mm" />
        说明 <input type="text" id="Memo" />
        <label><input type="checkbox" id="IsInherit" />启用</label>
        <input type="button" value="保存" onclick="UpdateAgent()" />
    </div>
    <span id="msg"></span>
    <script>
        var userID = '<%= UserID %>', editAgentID = '';
        // 按钮所在行的代理人编号（第一列 <span agentID="…">）
        function agentOf(btn) {
            var tr = btn; while (tr && tr.tagName != 'TR') tr = tr.parentNode;
            var s = tr.querySelector('[agentID]');
            return { id: s.getAttribute('agentID'), name: s.textContent, status: tr.querySelector('[status]') };
        }
        function post(action, fields) {
            var body = ['UserID=' + encodeURIComponent(userID)];
            for (var k in fields) body.push(encodeURIComponent(k) + '=' + encodeURIComponent(fields[k]));
            var x = new XMLHttpRequest();
            x.open('POST', '/Handler/Agent/AgentHandler.ashx?action=' + action, true);
            x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            x.onreadystatechange = function () {
                if (x.readyState != 4) return;
                var r = x.responseText.split('$');
                document.getElementById('msg').textContent = r[1] || x.responseText;
                if (r[0] == '1') location.reload();
            };
            x.send(body.join('&'));
        }
        function AddAgent() { post('AddAgent', { AgentID: document.getElementById('newAgentID').value }); }
        function GrantAgent(btn) { location.href = 'AgentTree.aspx?setAgentID=' + agentOf(btn).id; }
        function ChangeAgent(btn) {
            var a = agentOf(btn);
            editAgentID = a.id;
            document.getElementById('editName').textContent = a.name;
            document.getElementById('IsInherit').checked = a.status.getAttribute('status') == '1';
            document.getElementById('editBox').style.display = '';
        }
        function UpdateAgent() {
            post('UpdateAgent', { AgentID: editAgentID, IsInherit: document.getElementById('IsInherit').checked ? 1 : 0,
                BeginTime: document.getElementById('BeginTime').value, EndTime: document.getElementById('EndTime').value,
                Memo: document.getElementById('Memo').value });
        }
        function ChangeAgentStatus(btn, isInherit) { post('SetInherit', { AgentID: agentOf(btn).id, IsInherit: isInherit }); }
        function DelAgent(btn) { if (confirm('删除该代理人？')) post('DeleteAgent', { AgentID: agentOf(btn).id }); }
    </script>
</body>
</html>
