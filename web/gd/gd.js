// 工单页面的公用脚本：以 XMLHttpRequest 调用页面自己的 act，下拉框按“编号,名称[,距离];...”填充
function gdEl(id) { return document.getElementById(id); }
function gdGet(url) {
    var x = new XMLHttpRequest();
    x.open('GET', url, false);
    x.send(null);
    return x.responseText;
}
function gdSerialize(form) {
    var parts = [];
    for (var i = 0; i < form.elements.length; i++) {
        var e = form.elements[i];
        if (!e.name || e.disabled) continue;
        if ((e.type == 'checkbox' || e.type == 'radio') && !e.checked) continue;
        parts.push(encodeURIComponent(e.name) + '=' + encodeURIComponent(e.value));
    }
    return parts.join('&');
}
function gdPost(url, form) {
    var x = new XMLHttpRequest();
    x.open('POST', url, false);
    x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
    x.send(gdSerialize(form));
    return x.responseText;
}
function gdFill(sel, data) {
    sel.options.length = 0;
    sel.options.add(new Option('请选择', ''));
    if (!data) return;
    var rows = data.split(';');
    for (var i = 0; i < rows.length; i++) {
        var c = rows[i].split(',');
        var o = new Option(c[1], c[0]);
        if (c.length > 2) o.setAttribute('distance', c[2]);
        sel.options.add(o);
    }
}
// 必填项：names 为字段名数组；有空项时提示并返回 false
function gdRequired(form, names) {
    for (var i = 0; i < names.length; i++) {
        var e = form.elements[names[i]];
        if (e && !e.disabled && e.value == '') { alert(names[i] + ' 不能为空'); if (e.focus) e.focus(); return false; }
    }
    return true;
}
// 选区县后取乡镇，选乡镇后取村（交通距离随之带出）
function gdArea(page, form) {
    var county = form.elements['区县'], town = form.elements['乡镇'], village = form.elements['村'], dist = form.elements['交通距离'];
    if (county) county.onchange = function () { gdFill(town, gdGet(page + '?act=gettown&countyid=' + county.value)); gdFill(village, ''); };
    if (town) town.onchange = function () {
        gdFill(village, gdGet(page + '?act=getvillage&townid=' + town.value));
        var o = town.options[town.selectedIndex];
        if (dist && o) dist.value = o.getAttribute('distance') || '';
    };
    if (village) village.onchange = function () {
        var o = village.options[village.selectedIndex];
        if (dist && o && o.getAttribute('distance')) dist.value = o.getAttribute('distance');
    };
}
// 单位选用的电器类别：取电器选择页的类别节点（nodes['1_l编号']="text:名称;..."）；
// 选择页没有给出时，取电器类别设置页中本单位勾选的类别（nodes['1_x编号']，checkedNodes）
function gdDqTypes(sel) {
    var html = gdGet('/baseinfo/dqnamebrandselect.aspx'), re = /nodes\['1_l(\d+)'\]=\\?"text:([^;]*);/g, m, data = [];
    while ((m = re.exec(html)) != null) data.push(m[1] + ',' + m[2]);
    if (data.length == 0) {
        html = gdGet('/gd/ms/dqtypeset.aspx');
        var c = /checkedNodes = "([^"]*)"/.exec(html), checkedIds = ',' + (c ? c[1] : '') + ',';
        re = /nodes\['1_x(\d+)'\]=\\?"text:([^;]*);/g;
        while ((m = re.exec(html)) != null) if (checkedIds.indexOf(',' + m[1] + ',') >= 0) data.push(m[1] + ',' + m[2]);
    }
    gdFill(sel, data.join(';'));
}
