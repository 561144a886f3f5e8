namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 权限树节点的状态（EnTreeItem.Standby 按位组合）：低位为权限来源（同 EnPurviewItem.PurviewType），高位为显示状态
    /// </summary>
    public enum TreeItemState
    {
        /// <summary> 组的菜单 </summary>
        Add = 1,
        /// <summary> 个人授予的菜单 </summary>
        Edit = 2,
        /// <summary> 个人收回的菜单 </summary>
        Dele = 4,
        /// <summary> 组的功能 </summary>
        Audit = 8,
        /// <summary> 个人授予的功能 </summary>
        Enable = 16,
        /// <summary> 个人收回的功能 </summary>
        View = 32,
        /// <summary> 打开的功能 </summary>
        Export = 128,
        /// <summary> 打开的功能（同 Export） </summary>
        Focus = 128,
        /// <summary> 打开的末级菜单 </summary>
        File = 256,
        /// <summary> 打开的末级菜单（同 File） </summary>
        Checked = 256,
        /// <summary> 已选（拥有） </summary>
        Selected = 512,
        /// <summary> 已输出上级 </summary>
        ExistUp = 1024,
        /// <summary> 要输出 </summary>
        Opened = 2048
    }
}
