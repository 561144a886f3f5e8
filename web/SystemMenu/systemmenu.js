// 菜单管理各页共用：调用 /Handler/SystemMenu/Handler.ashx 与读取表单
// query 的字段放在地址上（处理程序用 GetQueryString 读），form 的字段以 POST 表单发送；done(应答文本)
function menuHandler(action, query, form, done) {
    var url = '/Handler/SystemMenu/Handler.ashx?action=' + action, body = [], k;
    for (k in query) url += '&' + k + '=' + encodeURIComponent(query[k]);
    for (k in form) body.push(k + '=' + encodeURIComponent(form[k]));
    var xhr = new XMLHttpRequest();
    xhr.open('POST', url, true);
    xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
    xhr.onreadystatechange = function () { if (xhr.readyState == 4 && done) done(xhr.responseText); };
    xhr.send(body.join('&'));
}

// 页面上 id 为 id 的输入框的值；没有这个输入框时为 ''
function val(id) {
    var el = document.getElementById(id);
    return el ? el.value : '';
}

// 单选组 prefix0/prefix1/prefix9 中选中的一个的值；都没有或都没选时为 ''
function checkedValue(prefix) {
    var values = ['0', '1', '9'];
    for (var i = 0; i < values.length; i++) {
        var el = document.getElementById(prefix + values[i]);
        if (el && el.checked) return el.value || values[i];
    }
    return '';
}

// 菜单与末级菜单的表单字段
function menuFields() {
    return {
        MenuCode: val('MenuCode'), MenuName: val('MenuName'), MenuTip: val('MenuTip'), LinkUrl: val('LinkUrl'),
        OrderNum: val('OrderNum'), RelateCode: val('RelateCode'),
        type: checkedValue('type'), CanDel: checkedValue('CanDel'), Deving: checkedValue('Deving'),
        IsOpen: checkedValue('IsOpen'), CanAgent: checkedValue('CanAgent')
    };
}

// 显示处理程序的应答；成功时回到菜单列表
function showResult(text) {
    document.getElementById('msg').innerHTML = '';
    document.getElementById('msg').appendChild(document.createTextNode(text));
    if (text.indexOf('操作成功') == 0 && window.parent != window && window.parent.reloadMenus) window.parent.reloadMenus();
}

// 在 LinkUrl 框旁打开系统根选择（systemroot.aspx），选中的 <KEY> 放到地址前面
function pickSystemRoot(inputId) {
    var frame = document.getElementById('rootFrame');
    frame.style.display = '';
    frame.src = '/SystemMenu/systemroot.aspx?obj=' + encodeURIComponent(inputId);
}
