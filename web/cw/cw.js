// 收入统计与结算页的公用脚本：以 GET 调用本页的 act，把回答写进 #result
function cwEl(id) { return document.getElementById(id); }
function cwGet(url) {
    var xhr = new XMLHttpRequest();
    xhr.open("GET", url + (url.indexOf("?") < 0 ? "?" : "&") + "rnd=" + new Date().getTime(), false);
    xhr.send(null);
    return xhr.responseText;
}
function cwShow(text) { cwEl("result").innerText = text; }
