<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.UserGroup.UserPurview_SelectUser" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>选择人员</title>
</head>
<body>
    <form method="get" action="UserPurview.aspx">
        <label>用户编号 <input type="text" name="userid" /></label>
        <button type="submit">确定</button>
    </form>
</body>
</html>
