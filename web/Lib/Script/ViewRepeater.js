// ViewRepeater 表格（处理程序输出的列表）的行事件：onMouseover / onMouseout / onclick
function rowOf(e) {
    var t = e.target || e.srcElement;
    while (t && t.tagName != "TR") t = t.parentNode;
    return t;
}
function MouseOver(e) { var r = rowOf(e); if (r) r.style.backgroundColor = "#eef3ff"; }
function MouseOut(e) { var r = rowOf(e); if (r && !r.selected) r.style.backgroundColor = ""; }
function MouseClick(e) {
    var r = rowOf(e);
    if (!r) return;
    var rows = r.parentNode.rows;
    for (var i = 0; i < rows.length; i++) { rows[i].selected = false; rows[i].style.backgroundColor = ""; }
    r.selected = true;
    r.style.backgroundColor = "#dde7ff";
}
// 分页栏的页码输入框只留数字
function numonly(input) { input.value = input.value.replace(/\D/g, ""); }
