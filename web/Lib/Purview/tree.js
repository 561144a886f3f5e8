// 权限页的树：页面输出的 _t/_ts/t_/t_s/WebFXTreeItem/WebFXCheckBoxTreeItem/webfxPlainTextTreeItem 节点画成嵌套列表。
// 节点的 meta 为最后一个不是样式的字符串参数（如 “编码-类型-分类”）。
var _1 = null, _128 = 128, _256 = 256;
function TreeNode(args, kind) {
    this.text = args.length > 0 ? args[0] : '';
    this.meta = '';
    for (var i = args.length - 1; i > 0; i--) {
        if (typeof args[i] == 'string' && args[i] != '' && args[i].indexOf('color:') != 0 && args[i].indexOf('/') != 0) { this.meta = args[i]; break; }
    }
    this.parts = this.meta.split('-');
    this.kind = kind;
    this.children = [];
}
TreeNode.prototype.add = function (child) { this.children.push(child); child.parent = this; return child; };
function treeKind(kind) { var f = function () { TreeNode.call(this, arguments, kind); }; f.prototype = TreeNode.prototype; return f; }
var _t = treeKind('check'), _ts = treeKind('grey'), t_ = treeKind('item'), t_s = treeKind('grey'),
    WebFXTreeItem = treeKind('item'), WebFXCheckBoxTreeItem = treeKind('check'), webfxPlainTextTreeItem = treeKind('plain');
var tree = new TreeNode([''], 'root');

// 画树：withCheckbox 时 check 节点带复选框（value 为 meta 的第一段）；onClick(node) 点击文字时调用
function renderTree(container, withCheckbox, onClick) {
    var all = [];
    function draw(node, ul) {
        for (var i = 0; i < node.children.length; i++) {
            var n = node.children[i], li = document.createElement('li');
            all.push(n);
            if (withCheckbox && n.kind == 'check') {
                var cb = document.createElement('input');
                cb.type = 'checkbox'; cb.value = n.parts[0]; cb.setAttribute('data-meta', n.meta);
                n.checkbox = cb; li.appendChild(cb);
            }
            var span = document.createElement('span');
            span.innerHTML = n.text;
            span.setAttribute('data-meta', n.meta);
            if (n.kind == 'grey') span.style.color = '#808080';
            (function (node) { span.onclick = function () { if (onClick) onClick(node); }; })(n);
            li.appendChild(span);
            if (n.children.length > 0) { var sub = document.createElement('ul'); li.appendChild(sub); draw(n, sub); }
            ul.appendChild(li);
        }
    }
    var root = document.createElement('ul');
    draw(tree, root);
    container.appendChild(root);
    return all;
}

// 表单提交（XMLHttpRequest，application/x-www-form-urlencoded）
function postForm(url, fields, done) {
    var body = [];
    for (var k in fields) body.push(encodeURIComponent(k) + '=' + encodeURIComponent(fields[k] == null ? '' : fields[k]));
    var x = new XMLHttpRequest();
    x.open('POST', url, true);
    x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
    x.onreadystatechange = function () { if (x.readyState == 4 && done) done(x.responseText, x.status); };
    x.send(body.join('&'));
}
function inList(list, value) { return (',' + (list || '') + ',').indexOf(',' + value + ',') >= 0; }
// 处理程序的回答：出错时取出异常的说明
function replyText(text, status) {
    if (status == 200) return text;
    var m = /Exception\]: ([^<\r\n]*)/.exec(text);
    return '操作失败' + (m ? '：' + m[1] : '');
}
