/*
 * Works out which organisation groups the current user may administer, and records how each group
 * is reached. GroupHelperEntry holds one group plus its flags, and GroupHelper.GetTheList builds
 * these entries. A user with the group-configuration purview gets every group. Any other user gets
 * the groups named in their group-admin records: a record marked as containing branches covers
 * every group whose code starts with that record's code, and any other record covers one group
 * alone. Permission types are bit flags merged across overlapping records, and the branch-code
 * field is filled and then dropped within a single GetTheList call.
 */
using System;
using System.Collections.Generic;

using DorraTor.EaLogin;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Utility;

namespace DorraTor.FrameWork.Web
{
    /// <summary>
    /// 包含具体的组织机构项,以及该项的一些附加信息,包括是否包含管辖的下级组织,管理范围等
    /// </summary>
    public class GroupHelperEntry
    {
        /// <summary>
        /// 构造
        /// </summary>
        public GroupHelperEntry()
        {
        }

        private EnUserGroup _groupEntry;
        /// <summary>
        /// 具体的组织机构项
        /// </summary>
        public EnUserGroup GroupEntry
        {
            get { return _groupEntry; }
            set { _groupEntry = value; }
        }

        /// <summary>
        /// True for groups that have a non-branch record, and for every group on the purview path;
        /// cleared again for the user's own groups.
        /// </summary>
        private bool _isBeSingleAdmin;
        /// <summary>
        /// 是否作为单独的管理机构(这里只管单独的管辖机构,不包含下级)
        /// </summary>
        public bool IsBeSingleAdmin
        {
            get { return _isBeSingleAdmin; }
            set { _isBeSingleAdmin = value; }
        }

        /// <summary>
        /// Set for any group whose code equals or starts with a branch-containing code; cleared
        /// again for the user's own groups.
        /// </summary>
        private bool _isInBranchList;
        /// <summary>
        /// 是否管理某机构的全部子范围
        /// </summary>
        public bool IsInBranchList
        {
            get { return _isInBranchList; }
            set { _isInBranchList = value; }
        }

        private bool _isBranchListRoot;
        /// <summary>
        /// 是否是负责某范围时,起负责作用的机构
        /// (如有机构 A001,需要负责 A001A001A001,A001A001A002 两个子范围,则这两个机构被认为是起负责作用的机构)
        /// </summary>
        public bool IsBranchListRoot
        {
            get { return _isBranchListRoot; }
            set { _isBranchListRoot = value; }
        }

        /// <summary>
        /// -1 marks an entry with no permission type yet. Because -1 has every bit set, -1 &amp; x
        /// equals x for any x, so GetTheList tests for -1 explicitly instead of relying on the mask
        /// test alone.
        /// </summary>
        private int _adminType = -1;
        /// <summary>
        /// 管理范围:增删改查
        /// </summary>
        public int AdminType
        {
            get { return _adminType; }
            set { _adminType = value; }
        }

        /// <summary>
        /// Set only by the branch test in GetTheList. It holds the code matched by
        /// _checkIsInBranchList, which is the group's own code if that is a branch root, otherwise
        /// the first containing prefix in list order, not necessarily the nearest one.
        /// </summary>
        private string _baseGroupCode;
        /// <summary>
        /// 在包含下级时,当前机构是下级时,对应的基数机构编码
        /// </summary>
        public string BaseGroupCode
        {
            get { return _baseGroupCode; }
            set { _baseGroupCode = value; }
        }

        /// <summary>
        /// ToString 
        /// </summary>
        public override string ToString()
        {
            // Dereferences GroupEntry, so this throws when no group has been assigned.
            return GroupEntry.GroupCode
                + ", _isInBranchList :" + _isInBranchList
                + ", _isBeSingleAdmin :" + _isBeSingleAdmin
                + ", _adminType :" + _adminType
                + ", _baseGroupCode :" + _baseGroupCode
                ;
        }
    }

    /// <summary>
    /// 辅助生成机构树时的机构项
    /// </summary>
    public class GroupHelper
    {
        #region set default value

        /// <summary>
        /// 包含的机构集合
        /// </summary>
        private List<string> containsBranchList = new List<string>();

        #endregion


        #region The Public Method

        /// <summary>
        /// 获取该用户可以管理的机构集合
        /// </summary>
        /// <param name="adminType">管理类型 [1添加,2删除,4修改,8查询](可以使用 或 一下)(0 忽略类型)</param>
        /// <returns>返回的是 GroupHelperEntry 的机构信息集合</returns>
        public List<GroupHelperEntry> GetTheList(EnGroupGroupAdmin.EnumAdminType adminType)
        {
            List<GroupHelperEntry> resultList = new List<GroupHelperEntry>();
            GroupHelperEntry helperEntry;

            List<EnUserGroup> userGroupList = BizUserGroup.GetList();

            // On the purview path every group becomes a single-admin entry with AdminType 0, and
            // the method returns before the per-user records are read or containsBranchList is
            // touched.
            if (EaUser.CheckPurview(PurviewConst.GROUP_CONFIG))
            {
                foreach (EnUserGroup entry in userGroupList)
                {
                    helperEntry = new GroupHelperEntry();
                    helperEntry.AdminType = 0;
                    helperEntry.IsBeSingleAdmin = true;
                    helperEntry.GroupEntry = entry;

                    resultList.Add(helperEntry);
                }

                return resultList;
            }

            long userID = EaUser.Instance.UserID;
            // Each record names one governed group code, whether it reaches down to sub-groups,
            // and its permission bits; one group may appear in several records.
            List<EnGroupGroupAdmin> original = BizGroupGroupAdmin.GetAdministrableGroups(userID, adminType);//进行一定类型的筛选(管辖的机构)

            #region _originalList

            List<string> _originalList = new List<string>();//有关系的机构集合(包括被管辖的机构)

            Dictionary<string, EnGroupGroupAdmin> administrateGroups = new Dictionary<string, EnGroupGroupAdmin>();//管辖的机构集合

            Dictionary<string, EnGroupGroupAdmin> singleAdminList = new Dictionary<string, EnGroupGroupAdmin>();//单独的管辖机构及其管理类型

            List<string> singleAdminUserList = new List<string>();//单独的管辖机构集合(不包括下级)

            foreach (EnGroupGroupAdmin entry in original)
            {
                // Branch records feed both containsBranchList and administrateGroups with the same
                // codes. Repeats are merged by ORing into the first stored record object in place,
                // so types 1 and then 8 for code A001 leave that record at 9.
                if (entry.IsContainsBranch == 1)
                {
                    if (!containsBranchList.Contains(entry.BeAdminGroupCode))
                    {
                        containsBranchList.Add(entry.BeAdminGroupCode);
                    }

                    if (!administrateGroups.ContainsKey(entry.BeAdminGroupCode))
                    {
                        administrateGroups.Add(entry.BeAdminGroupCode, entry);
                    }
                    else
                    {
                        if ((administrateGroups[entry.BeAdminGroupCode].AdminType & entry.AdminType) != entry.AdminType)
                        {
                            administrateGroups[entry.BeAdminGroupCode].AdminType
                                = administrateGroups[entry.BeAdminGroupCode].AdminType
                                | entry.AdminType;
                        }
                    }
                }
                else
                {
                    // Non-branch records govern just their own group; singleAdminUserList and
                    // singleAdminList always receive the same codes, so the later singleAdminList
                    // lookup for a listed code cannot miss.
                    if (!singleAdminUserList.Contains(entry.BeAdminGroupCode))
                    {
                        singleAdminUserList.Add(entry.BeAdminGroupCode);
                    }
                    if (!singleAdminList.ContainsKey(entry.BeAdminGroupCode))
                    {
                        singleAdminList.Add(entry.BeAdminGroupCode, entry);
                    }
                    else
                    {
                        // Merges by arithmetic addition when the incoming bits are not all already
                        // present; for disjoint flags, such as a stored 1 and an incoming 8, this
                        // gives 9.
                        if ((singleAdminList[entry.BeAdminGroupCode].AdminType & entry.AdminType) != entry.AdminType)
                        {
                            singleAdminList[entry.BeAdminGroupCode].AdminType
                                = singleAdminList[entry.BeAdminGroupCode].AdminType
                                + entry.AdminType;
                        }
                    }

                }
                // The marking loop's first test matches group codes against these Tools.ProcString
                // results, collected from every record, branch or single.
                _originalList.AddRange(Tools.ProcString(entry.BeAdminGroupCode, 3, true));
            }
            #endregion

            //对机构进行标志
            string baseCode = "";
            // Each existing group is tested twice, first for single administration and then
            // against the branch prefixes; a group matching neither is left out of the result.
            foreach (EnUserGroup entry in userGroupList)
            {
                helperEntry = new GroupHelperEntry();

                bool resChecked = false;

                //机构集合中包含了该机构,是单独要管理的项
                if (_originalList.Contains(entry.GroupCode))
                {
                    resChecked = true;

                    helperEntry.GroupEntry = entry;
                    // Only groups with a single-admin record take that record's type here; other
                    // groups found in _originalList keep AdminType -1 unless the branch test below
                    // assigns one.
                    helperEntry.IsBeSingleAdmin = singleAdminUserList.Contains(entry.GroupCode);

                    if (helperEntry.IsBeSingleAdmin)
                    {
                        helperEntry.AdminType = singleAdminList[entry.GroupCode].AdminType;
                    }
                }

                //当前机构是一段被包含的范围,满足范围内的项
                if (_checkIsInBranchList(entry.GroupCode, out baseCode))
                {
                    resChecked = true;

                    // GroupEntry is still null when the group was not in _originalList, so it is
                    // set here.
                    if (helperEntry.GroupEntry == null)
                    {
                        helperEntry.GroupEntry = entry;
                    }

                    helperEntry.IsInBranchList = true;
                    // Example: a single type of 1 and a base type of 8 give 1 & 8 = 0, which is
                    // not 8, so AdminType becomes 1 | 8 = 9. An unassigned -1 simply takes the
                    // base type.
                    if ((helperEntry.AdminType & administrateGroups[baseCode].AdminType)
                        != administrateGroups[baseCode].AdminType
                        || helperEntry.AdminType == -1
                        )
                    {
                        if (helperEntry.AdminType == -1)
                        {
                            helperEntry.AdminType = administrateGroups[baseCode].AdminType;
                        }
                        else
                        {
                            helperEntry.AdminType = helperEntry.AdminType | administrateGroups[baseCode].AdminType;
                        }
                    }
                    // baseCode is always a key of administrateGroups, because both collections
                    // take the same branch codes.
                    helperEntry.BaseGroupCode = baseCode;
                }


                if (resChecked)
                {
                    resultList.Add(helperEntry);
                }
            }

            //是自己的,需要单独处理: 不管当前是否存在,也不管删改查功能
            List<string> parantCodesList = BizUserGroup.GetAdminGroupsOfUser(userID);
            GroupHelperEntry helperEntry1;
            // Second pass over the results. Groups returned by BizUserGroup.GetAdminGroupsOfUser
            // lose both flags but keep their AdminType, and entries still at -1 are left as they
            // are.
            for (int i = 0; i < resultList.Count; i++)
            {
                helperEntry1 = resultList[i];
                if (parantCodesList.Contains(helperEntry1.GroupEntry.GroupCode))
                {
                    helperEntry1.IsInBranchList = helperEntry1.IsBeSingleAdmin = false;
                    resultList[i] = helperEntry1;

                    continue;
                }
                if (helperEntry1.AdminType == -1)
                {
                    continue;
                }

                // In the first pass a branch entry took only one base's type; here the types of
                // every strictly shorter containing code are ORed in. Example: with branch codes
                // A001 (type 8) and then A001A001 (type 2), group A001A001A003 matches A001 first
                // and gets 8, then gains 2 here, ending at 10.
                if (helperEntry1.IsInBranchList)
                {
                    List<string> parentCodeList = _getParantCodesInBranchList(helperEntry1.GroupEntry.GroupCode);
                    foreach (string code in parentCodeList)
                    {
                        if ((helperEntry1.AdminType & administrateGroups[code].AdminType)
                            != administrateGroups[code].AdminType)
                        {
                            helperEntry1.AdminType = helperEntry1.AdminType | administrateGroups[code].AdminType;
                        }
                    }
                    resultList[i] = helperEntry1;
                }
            }

            parantCodesList.Clear();


            userGroupList.Clear();
            original.Clear();

            // Setting containsBranchList to null means an instance that has run this path throws a
            // NullReferenceException on the null list if GetTheList is called on it again; each
            // call needs a fresh GroupHelper.
            containsBranchList.Clear();
            containsBranchList = null;

            _originalList.Clear();
            _originalList = null;

            administrateGroups.Clear();
            administrateGroups = null;

            singleAdminUserList.Clear();
            singleAdminUserList = null;

            return resultList;

        }

        #endregion

        #region private methods

        /// <summary>
        /// 是否是一个包含
        /// </summary>
        /// <param name="groupCode">子范围机构</param>
        /// <param name="baseCode">基础机构</param>
        /// <returns></returns>
        private bool _checkIsInBranchList(string groupCode, out string baseCode)
        {
            // An exact match wins first, so a branch root is its own base. Otherwise the first
            // prefix in insertion order is returned, and baseCode stays empty when nothing
            // matches.
            baseCode = "";
            List<string> containCodeList = containsBranchList;
            if (containCodeList.Contains(groupCode))
            {
                baseCode = groupCode;
                return true;
            }

            foreach (string code in containCodeList)
            {
                if (groupCode.StartsWith(code))
                {
                    baseCode = code;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns every containing code that is a proper prefix of groupCode, in list order, or an
        /// empty list if there is none. The code itself is excluded because an exact match already
        /// applied its type in the first pass.
        /// </summary>
        private List<string> _getParantCodesInBranchList(string groupCode)
        {
            List<string> parantCodesList = new List<string>();

            List<string> containCodeList = containsBranchList;
            foreach (string code in containCodeList)
            {
                if (groupCode.StartsWith(code) && !groupCode.Equals(code))
                {
                    parantCodesList.Add(code);
                }
            }

            return parantCodesList;
        }

        #endregion

    }
}
