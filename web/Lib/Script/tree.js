// 树：页面的代码生成 "var treeX = new WebFXTreeItem(...); tree.add(treeX);" 这样的脚本，这里把它画成嵌套的列表。
// 节点的值（编码）在各种构造函数中的位置不同，见各构造函数。点击节点调用 tree.onSelect(node)，勾选调用 tree.onCheck(node, checked)。
function TreeNode(text, value, kind, style) {
    this.text = text; this.value = value || ''; this.kind = kind; this.style = style || ''; this.children = [];
}
TreeNode.prototype.add = function (child) { child.parent = this; this.children.push(child); return child; };
TreeNode.prototype.html = function (tree) {
    var h = '<li>';
    if (this.kind == 'check')
        h += '<label><input type="checkbox" value="' + this.value + '"' + (tree.checked[this.value] ? ' checked' : '') + (tree.disabled ? ' disabled' : '') + ' /> ' + this.text + '</label>';
    else if (this.kind == 'plain')
        h += '<span style="' + this.style + '">' + this.text + '</span>';
    else
        h += '<a href="#" data-value="' + this.value + '">' + this.text + '</a>';
    if (this.children.length) {
        h += '<ul>';
        for (var i = 0; i < this.children.length; i++) h += this.children[i].html(tree);
        h += '</ul>';
    }
    return h + '</li>';
};
function pick(a, b) { return (a !== undefined && a !== null && a !== '') ? a : b; }
function WebFXTree(text) { TreeNode.call(this, text, '', 'root'); this.checked = {}; this.disabled = false; }
WebFXTree.prototype = new TreeNode();
WebFXTree.prototype.write = function (el) {
    var h = '<ul>';
    for (var i = 0; i < this.children.length; i++) h += this.children[i].html(this);
    el.innerHTML = h + '</ul>';
    var self = this;
    el.onclick = function (e) {
        var t = e.target;
        if (t.tagName == 'A' && t.getAttribute('data-value') !== null) { e.preventDefault(); if (self.onSelect) self.onSelect(t.getAttribute('data-value'), t.innerHTML); }
        if (t.tagName == 'INPUT' && t.type == 'checkbox' && self.onCheck) self.onCheck(t.value, t.checked);
    };
};
// WebFXTreeItem(文字, 动作, 父, 图标, 展开图标, 值[, 值])：值取第 7 个，没有时取第 6 个
function WebFXTreeItem(text, a, p, i, oi, v6, v7) { TreeNode.call(this, text, pick(v7, v6), 'link'); }
WebFXTreeItem.prototype = new TreeNode();
// WebFXCheckBoxTreeItem(文字, 动作, 父, 图标, 展开图标, x, 值, 锁)
function WebFXCheckBoxTreeItem(text, a, p, i, oi, x, v7) { TreeNode.call(this, text, v7, 'check'); }
WebFXCheckBoxTreeItem.prototype = new TreeNode();
// webfxPlainTextTreeItem(文字(HTML), 动作, 父, 值)
function webfxPlainTextTreeItem(text, a, p, v4) { TreeNode.call(this, text, v4, 'plain'); }
webfxPlainTextTreeItem.prototype = new TreeNode();
// _t(文字, 动作, 父, x, y, 值[, 值])：可选的组（值取第 7 个，没有时取第 6 个）；页面设 tree.checkable 时为勾选框
function _t(text, a, p, x, y, v6, v7) { TreeNode.call(this, text, pick(v7, v6), _t.kind || 'link'); }
_t.prototype = new TreeNode();
// _ts(文字, 动作, 父, x, 样式)：不可选的组
function _ts(text, a, p, x, style) { TreeNode.call(this, text, '', 'plain', style); }
_ts.prototype = new TreeNode();
var lockImg = '';

// 向处理程序发请求：query 为查询串，form 为表单串，done(回应文字)
function send(url, query, form, done) {
    var xhr = new XMLHttpRequest();
    xhr.open(form == null ? 'GET' : 'POST', url + (url.indexOf('?') < 0 ? '?' : '&') + (query || ''), true);
    xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
    xhr.onreadystatechange = function () { if (xhr.readyState == 4 && done) done(xhr.responseText); };
    xhr.send(form || '');
}
function q(o) { var a = []; for (var k in o) a.push(k + '=' + encodeURIComponent(o[k] == null ? '' : o[k])); return a.join('&'); }
var groupHandler = '/Handler/UserGroup/Handler.ashx';
