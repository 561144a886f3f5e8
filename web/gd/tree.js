// 树页面的公用脚本：页面给出 nodes['上级_本级']="text:名称;nt:1 有下级;showno:序号;"
// treeShow(容器, 数据函数, 已选编号, 复选前缀, 选取)：复选前缀（如 'xx'）为设置页可勾选的节点编号前缀，复选框的值为去掉前缀的编号；
// 不给前缀时为选择页，点节点时回调打开者的 onTreePicked(编号, 名称, 字段)；选取（如 { 'xx': 'SYS_ServiceTownID' }）给出
// 各前缀的节点填哪个字段，编号去掉前缀；有选取时根节点与不在其中的前缀不可点
function treeLoad(fill) { var t = { nodes: {} }; fill.call(t); return t; }
function treeText(attr) { var m = /text:([^;]*)/.exec(attr); return m ? m[1] : ''; }
function treeChildren(t, pid) {
    var list = [];
    for (var k in t.nodes) { var i = k.indexOf('_'); if (k.substring(0, i) == pid) list.push({ id: k.substring(i + 1), attr: t.nodes[k] }); }
    return list;
}
function treeHtml(t, pid, checked, withBox, pick) {
    var html = '', list = treeChildren(t, pid);
    for (var i = 0; i < list.length; i++) {
        var n = list[i], sub = treeChildren(t, n.id), name = treeText(n.attr);
        var m = withBox ? new RegExp('^' + withBox + '(\\d+)$').exec(n.id) : null;
        var box = m ? '<input type="checkbox" name="node" value="' + m[1] + '"' + (checked.indexOf(',' + m[1] + ',') >= 0 ? ' checked="checked"' : '') + ' />' : '';
        var p = /^(\D*)(\d*)$/.exec(n.id), id = pick ? p[2] : n.id, field = pick ? (pid != '0' && pick[p[1]]) || '' : '';
        var label = withBox || (pick && !field) ? name : '<a href="javascript:void(0)" onclick="treePick(\'' + id + '\',\'' + name + '\',\'' + field + '\')">' + name + '</a>';
        html += '<li>' + box + label + (sub.length ? '<ul>' + treeHtml(t, n.id, checked, withBox, pick) + '</ul>' : '') + '</li>';
    }
    return html;
}
function treeShow(el, fill, checked, withBox, pick) {
    var t = treeLoad(fill);
    el.innerHTML = treeHtml(t, '0', ',' + (checked || '') + ',', withBox, pick);
    return t;
}
function treePick(id, name, field) {
    var w = window.opener || window.parent;
    if (w && w != window && w.onTreePicked) w.onTreePicked(id, name, field);
}
// 设置页：与载入时的选中节点比较，新增的作为 addids、去掉的作为 delids，逐项 act=save
function treeSave(page, initial) {
    var boxes = document.getElementsByName('node'), was = ',' + initial + ',', add = [], del = [];
    for (var i = 0; i < boxes.length; i++) {
        var id = boxes[i].value;
        var on = boxes[i].checked, before = was.indexOf(',' + id + ',') >= 0;
        if (on && !before) add.push(id);
        if (!on && before) del.push(id);
    }
    var r = '';
    if (add.length) r += gdGet(page + '?act=save&addids=' + encodeURIComponent(add.join(',')));
    if (del.length) r += gdGet(page + '?act=save&delids=' + encodeURIComponent(del.join(',')));
    return r;
}
