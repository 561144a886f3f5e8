-- 清除业务数据（admin/cleardata.aspx 的“清除业务数据”按钮执行本文件，作用于全部单位）
-- 列出 bj_cleardata 所清的业务表中本程序已建的表；各业务模块建表后把自己的表加在这里
DELETE FROM CO_MsgTipRead;
DELETE FROM CO_MsgTip;
DELETE FROM SGD_工单回访选项值;
DELETE FROM SGD_工单回访;
DELETE FROM SGD_正负激励;
