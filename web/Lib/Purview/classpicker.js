// 权限范围的分类选项：在页内的框架中打开选项树（/UserGroup/Tree.aspx 可选择，/Purview/tree_view.aspx 只查看），
// 选定后由选项树调用 classPicked 回填输入框
function pickClass(input, page, disabled) {
    var frame = document.getElementById('classPicker');
    if (!frame) {
        frame = document.createElement('iframe');
        frame.id = frame.name = 'classPicker';
        frame.style.width = '100%'; frame.style.height = '300px';
        document.body.appendChild(frame);
    }
    var form = document.createElement('form');
    form.method = 'post'; form.action = page; form.target = 'classPicker';
    var fields = { Type: input.getAttribute('data-type'), id: input.value, Disabled: disabled ? 'true' : 'false', CallBackFunctionName: 'classPicked' };
    for (var k in fields) {
        var h = document.createElement('input');
        h.type = 'hidden'; h.name = k; h.value = fields[k];
        form.appendChild(h);
    }
    window.pickedInput = input;
    document.body.appendChild(form);
    form.submit();
    document.body.removeChild(form);
}
function classPicked(value) { if (window.pickedInput) window.pickedInput.value = value; }
function addClassPickers(inputs, page, disabled) {
    for (var i = 0; i < inputs.length; i++) (function (input) {
        var b = document.createElement('button');
        b.type = 'button'; b.textContent = disabled ? '查看选项' : '选择';
        b.onclick = function () { pickClass(input, page, disabled); };
        input.parentNode.appendChild(b);
    })(inputs[i]);
}
