// 组织树：读 OrganManager 生成的树数据（this.nodes['上级_编号']="text:名称;nt:1;showno:序号;"），画成嵌套列表
function OrganTree(data) {
    this.nodes = {};      // 编号 → { id, pid, text, showno, ... }
    this.children = {};   // 上级编号 → [节点]
    var re = /this\.nodes\['([^'_]*)_([^']*)'\]\s*=\s*"([^"]*)"/g, m;
    while ((m = re.exec(data)) != null) {
        var node = { pid: m[1], id: m[2] };
        m[3].split(';').forEach(function (kv) {
            var i = kv.indexOf(':');
            if (i > 0) node[kv.substring(0, i)] = kv.substring(i + 1);
        });
        this.nodes[node.id] = node;
        (this.children[node.pid] = this.children[node.pid] || []).push(node);
    }
    for (var pid in this.children)
        this.children[pid].sort(function (a, b) { return (+a.showno || 0) - (+b.showno || 0); });
}

// 画到 container 中；点击节点时调用 onclick(node)
OrganTree.prototype.render = function (container, onclick) {
    var tree = this;
    function list(pid, depth) {
        var ul = document.createElement('ul');
        (tree.children[pid] || []).forEach(function (node) {
            node.depth = depth;
            var li = document.createElement('li');
            var a = document.createElement('a');
            a.href = 'javascript:void(0)';
            a.id = 'node_' + node.id;
            a.textContent = node.text + (node.icon == 'file2' ? '（离线）' : '');
            a.onclick = function () { if (onclick) onclick(node); };
            li.appendChild(a);
            if (tree.children[node.id] && node.id != pid) li.appendChild(list(node.id, depth + 1));
            ul.appendChild(li);
        });
        return ul;
    }
    container.innerHTML = '';
    container.appendChild(list('0', 0));
};

// 同一上级下的前一个/后一个节点
OrganTree.prototype.sibling = function (node, step) {
    var list = this.children[node.pid] || [];
    return list[list.indexOf(node) + step];
};

// 简单的 XMLHttpRequest：GET（body 为 null）或 POST 表单
function organAjax(url, body, done) {
    var xhr = new XMLHttpRequest();
    xhr.open(body == null ? 'GET' : 'POST', url + (url.indexOf('?') < 0 ? '?' : '&') + '_=' + new Date().getTime(), true);
    if (body != null) xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
    xhr.onreadystatechange = function () { if (xhr.readyState == 4) done(xhr.status == 200 ? xhr.responseText : null); };
    xhr.send(body);
}
