// 单位设置页的保存：只提交带 class="cfg" 的字段（复选框为 1/0，其余为值），POST 到本页 ?act=save；返回空串为成功
function saveConfig(extra) {
    var body = [], fields = document.querySelectorAll('.cfg');
    for (var i = 0; i < fields.length; i++) {
        var f = fields[i];
        body.push(encodeURIComponent(f.name) + '=' + encodeURIComponent(f.type == 'checkbox' ? (f.checked ? '1' : '0') : f.value));
    }
    for (var name in (extra || {})) body.push(encodeURIComponent(name) + '=' + encodeURIComponent(extra[name]));
    var xhr = new XMLHttpRequest();
    xhr.open('POST', location.pathname + '?act=save', true);
    xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
    xhr.onreadystatechange = function () {
        if (xhr.readyState != 4) return;
        document.getElementById('msg').textContent = xhr.status == 200 && xhr.responseText == '' ? '保存成功' : '保存失败';
    };
    xhr.send(body.join('&'));
}
