// HDGrid 页面共用的脚本：经 ajaxpro 处理程序调用 [AjaxMethod]，取地址参数，把 DataTable 的 JSON 变成行数组
var HDG = {
    HDGrid: "QUALARA.AjaxInvoke.HDGrid,Enterprise.Web",
    GridDesign: "QUALARA.AjaxInvoke.GridDesign,Enterprise.Web",
    NetDisk: "QUALARA.Components.Ajax.AjaxInvoke_NetDisk,Enterprise.Web",

    // 同步或异步调用：callback(value, error)
    call: function (type, method, args, callback) {
        var xhr = new XMLHttpRequest();
        xhr.open("POST", "/hdgrid/ajaxpro/" + type + ".ashx?method=" + method + "&fc=" + encodeURIComponent(HDG.qs("fc") || ""), true);
        xhr.setRequestHeader("Content-Type", "application/json; charset=utf-8");
        xhr.onreadystatechange = function () {
            if (xhr.readyState != 4) return;
            var r = null;
            try { r = JSON.parse(xhr.responseText); } catch (e) { r = { error: { Message: xhr.responseText } }; }
            callback(r.value, r.error);
        };
        xhr.send(JSON.stringify(args || {}));
    },

    qs: function (name) {
        var m = new RegExp("[?&]" + name + "=([^&]*)", "i").exec(location.search);
        return m ? decodeURIComponent(m[1].replace(/\+/g, " ")) : null;
    },

    // 页面变量：@CorpID、@UserID，与地址参数 @Q_名称（如 @Q_gid 为地址的 gid，地址中没有时为空）
    vars: function (text) {
        return (text || "").replace(/@CorpID/g, HDG.corpID).replace(/@UserID/g, HDG.userID)
            .replace(/@Q_(\w+)/g, function (m, name) { return HDG.qs(name) || ""; });
    },

    // "this.nodes['pid_id']='text:..;..';" 形式的节点串变成 {key: {属性}}
    nodes: function (text, sep) {
        var holder = { nodes: {} };
        (function () { eval(text); }).call(holder);
        var result = [];
        for (var key in holder.nodes) {
            var node = { key: key, pid: key.split("_")[0], id: key.split("_")[1] };
            var parts = holder.nodes[key].split(";");
            for (var i = 0; i < parts.length; i++) {
                var at = parts[i].indexOf(sep);
                if (at > 0) node[parts[i].substring(0, at)] = parts[i].substring(at + 1);
            }
            result.push(node);
        }
        return result;
    },

    text: function (el, value) { el.textContent = value == null ? "" : String(value); },

    msg: function (value) { HDG.text(document.getElementById("msg"), value); }
};
