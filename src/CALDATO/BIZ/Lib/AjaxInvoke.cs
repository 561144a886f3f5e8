/*
 * Moves work orders and their related records through their statuses in SQL Server tables; AJAX
 * calls and grid add or audit hooks run these handlers. The records are complaints, expenses,
 * special requests, part requests, dispatches, hand-ins, incentives and edits. Most handlers take
 * the caller's DbOperator, the submitted form fields in a NameValueCollection and/or a keyWhere
 * SQL fragment, and return bool or a message so the caller can decide the outcome. A few handlers
 * open their own DbOperator instead, and several of those run their writes in a transaction that
 * they commit or roll back themselves. Many records are tied to message tips: an Add handler reads
 * a BizPerson setting from CorpCache, creates a tip with MsgTip.InsertTip_Some and stores its ID
 * in the record's TipID, and the matching audit handler sets that tip's Enabled to 0 before it
 * picks the next status.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;

using HDGrid_dll;
//using HDGrid_dll.Module;（此命名空间不存在，无须）
using DorraTor.FrameWork.Utility;
using DorraTor.EaLogin;
using DorraTor.WebAdmin;
using QUALARA.Components.Database;
using QUALARA.Components;
using QUALARA.Components.Utility;

namespace CALDATO.BIZ.Lib
{
	/// <summary>
	/// AJAX调用
	/// </summary>
	public class AjaxInvoke
	{
		#region 00 通用业务
		/// <summary>区域表 </summary>
		public static DataTable GetServcieTownDT(object sqlWhere, object orderBy, object pageSize, object pageIndex)
		{
			// Unlike most handlers here, this one opens its own operator, on the common connection
			// string rather than the default one.
			DbOperator objDB = DbBridge.GetDbOperator(Common.EACommonConnStr);
			int totalRecord = 0;
			EaUser ea = EaUser.Instance;
			// The district list comes first from the company's SYS_ServiceDistrictID setting; only
			// when that is null or empty is the County column of the company's ZZ_Unit row used.
			string courty = CorpCache.Get(ea.CorpID).GetConfig("SYS_ServiceDistrictID");
			if (string.IsNullOrEmpty(courty))
			{
				string cmdSql = string.Format("SELECT County AS DistrictID FROM ZZ_Unit T WHERE ID={0}", ea.CorpID);
				courty = objDB.ExecuteScalarForNotNull(cmdSql);
			}
			// The district value is placed inside IN(...), so a comma-separated setting such as
			// 12,15 returns the towns of both districts, ordered by district and then by Sort.
			DataTable odt = objDB.ExecSqlForTable(string.Format("SELECT * FROM COD_Town WHERE DistrictID IN({0}) ORDER BY DistrictID,Sort", courty));
			// When the query yields no table, a query with WHERE 0=1 is run so the caller still
			// gets COD_Town's columns with zero rows.
			if (odt == null) odt = objDB.ExecSqlForTable("SELECT * FROM COD_Town WHERE 0=1");
			totalRecord = odt.Rows.Count;
			// The row count goes into the name of an extra empty string column, not into any
			// value; for example, 37 towns add a column named "37".
			odt.Columns.Add(new DataColumn(totalRecord.ToString(), System.Type.GetType("System.String")));
			objDB.Dispose();
			return odt;
		}
		#endregion

		#region 01 工单管理
		#region 01.00 工单通用业务
		/// <summary>通用(删除)单位</summary>
		public static bool DeleteUnit(DbOperator objDB, string keyWhere)
		{
			// The text ID is replaced everywhere in keyWhere, so the filter ID=7 becomes 单位编号=7
			// and the contacts of unit 7 are deleted from CRM_客户联系人.
			return objDB.ExecSqlCommand(string.Format("DELETE FROM CRM_客户联系人 WHERE {0}", keyWhere.Replace("ID", "单位编号")));
		}
		/// <summary>通用(批量删除)单位</summary>
		public static bool PatchDeleteUnit(DbOperator objDB, string keyWheres)
		{
			// Same rewrite as DeleteUnit, applied to a filter that covers several units; for
			// example, ID IN(3,4) becomes 单位编号 IN(3,4).
			return objDB.ExecSqlCommand(string.Format("DELETE FROM CRM_客户联系人 WHERE {0}", keyWheres.Replace("ID", "单位编号")));
		}
		/// <summary>工单接收操作</summary>
		public static bool AcceptWO(string id)
		{
			// Sets 工单状态 to 1 and records the current user and the local time text as receiver.
			// Single quotes in the order number are doubled before it goes into the string
			// literal. The result is the operator's success flag.
			return StaticSqlDbOperator.ExecSqlCommand(
				string.Format("UPDATE SGD_工单信息 SET 工单状态=1,接收时间='{1}',接收人编号={2},接收人='{3}' WHERE 工单号='{0}'",
					id.Replace("'", "''"), DateTime.Now.ToString(), EaUser.Instance.UserID, EaUser.Instance.UserName)
			);
		}
		/// <summary>批量工单接收操作</summary>
		public static bool PatchAcceptWO(string ids)
		{
			// The order numbers are separated by semicolons and become one IN list: A1;B2 becomes
			// IN('A1','B2') after quote doubling. Every matched order gets the same receive time
			// and receiver.
			return StaticSqlDbOperator.ExecSqlCommand(
				string.Format("UPDATE SGD_工单信息 SET 工单状态=1,接收时间='{1}',接收人编号={2},接收人='{3}' WHERE 工单号 IN('{0}')",
					ids.Replace("'", "''").Replace(";", "','"), DateTime.Now.ToString(), EaUser.Instance.UserID, EaUser.Instance.UserName)
			);
		}
		#endregion
		#region 01.01 客户投诉
		/// <summary>客户投诉-增加 </summary>
		public static bool UserComplaint_Add(DbOperator objDB, NameValueCollection nv)
		{
			int corpid = EaUser.Instance.CorpID;
			// The ComplaintDeal setting decides who is told about a new complaint. If it names
			// neither a person nor a role, no tip is made and the add still succeeds.
			BizPerson bp = CorpCache.Get(corpid).GetBizPerson("ComplaintDeal");//客户投诉-投诉工作处理
			if (!(string.IsNullOrEmpty(bp.PersonsID) && string.IsNullOrEmpty(bp.RolesID)))
			{
				// The tip's body is the submitted complaint text, and its link opens the complaint
				// admin grid. The tip ID is stored in the complaint's TipID so that
				// UserComplaint_Deal can disable the tip later.
				int tipId = MsgTip.InsertTip_Some(MsgTip.TipType.消息, corpid, bp.PersonsID, null, bp.RolesID,
					"用户投诉", nv["投诉内容"], "<BIZ>/hdgrid/hdgrid.aspx?fc=GD_UserComplaint_Admin");
				if (tipId > 0)
					if (objDB.ExecSqlCommand(string.Format("UPDATE SGD_用户投诉 SET TipID={0} WHERE ID={1}", tipId, nv["ID"])))
						return true;
				// The method returns false when InsertTip_Some gives an ID of zero or less, or
				// when the TipID update fails.
				return false;
			}
			return true;
		}
		/// <summary>
		/// Runs when a complaint is handled. If no 受理状态 was submitted, nothing is written and the
		/// method returns true.
		/// </summary>
		public static bool UserComplaint_Deal(DbOperator objDB, NameValueCollection nv, string keyWhere)
		{
			if (string.IsNullOrEmpty(nv["受理状态"])) return true;

			// For 受理状态 "5", a 正负激励 row with 激励类型 -1 and 处理状态 0 is created against the complaint's
			// 投诉对象. Its reason and amount come from the 负激励原因 and 负激励金额 form fields.
			if (nv["受理状态"] == "5")//激励
			{
				DataRow odr = objDB.ExecSqlForDataRow(string.Format("SELECT 工单号,投诉对象编号,投诉对象 FROM SGD_用户投诉 WHERE {0}", keyWhere));
				EaUser ea = EaUser.Instance;
				// The new ID comes from GetNewID for the current company, with a length argument
				// of 9 and CorpID as the scope filter.
				string id = objDB.GetNewID(ea.CorpID.ToString(), "SGD_正负激励", "ID", 9, "CorpID=" + ea.CorpID);
				string cmdSql = "INSERT INTO SGD_正负激励(ID,工单号,激励对象编号,激励对象,激励类型,激励原因,激励金额,提交人编号,提交人,提交时间,处理状态,CorpID)VALUES(@ID,@工单号,@激励对象编号,@激励对象,-1,@激励原因,@激励金额,@提交人编号,@提交人,@提交时间,0,@CorpID)";
				SqlParameter[] odp = new SqlParameter[]
				{
					new SqlParameter("@ID",id),
					new SqlParameter("@工单号",odr["工单号"]),
					new SqlParameter("@激励对象编号",odr["投诉对象编号"]),
					new SqlParameter("@激励对象",odr["投诉对象"]),
					new SqlParameter("@激励原因",nv["负激励原因"]),
					new SqlParameter("@激励金额",nv["负激励金额"]),
					new SqlParameter("@提交人编号",ea.UserID),
					new SqlParameter("@提交人",ea.UserName),
					new SqlParameter("@提交时间",DateTime.Now),
					new SqlParameter("@CorpID",ea.CorpID)
				};
				// If the insert affects no rows, the method returns false before the complaint's
				// tip is touched.
				if (objDB.ExecSqlCommandForAffectRow(cmdSql, odp) <= 0)
					return false;
			}

			// For any handled status, the complaint's stored tip is then disabled in CO_MsgTip. An
			// empty TipID leaves nothing to disable, and the method returns true.
			string tipId = objDB.ExecuteScalarForNotNull("SELECT TipID FROM SGD_用户投诉 WHERE " + keyWhere);
			if (!string.IsNullOrEmpty(tipId))
				return objDB.ExecSqlCommand("UPDATE CO_MsgTip SET Enabled=0 WHERE ID=" + tipId);
			return true;
		}
		#endregion
		#region 01.02 处理反馈
		/// <summary>处理反馈-增加</summary>
		public static bool ProcessFeedback_Add(DbOperator objDB, NameValueCollection nv)
		{
			int corpid = EaUser.Instance.CorpID;
			string cmdSql = "";
			// Both branches send one batch of two statements. The first sets 工单状态 to 5 only while
			// the status is below 2, so an order that is further along keeps its status; the
			// second always writes 进程状态 and 状态原因.
			if (string.IsNullOrEmpty(nv["预约上门时间"]))
			{
				cmdSql = string.Format(
					"UPDATE SGD_工单信息 SET 工单状态=5 WHERE 工单号='{0}' AND 工单状态<2;" +
					"UPDATE SGD_工单信息 SET 进程状态=@进程状态,状态原因=@状态原因 WHERE 工单号='{0}'", nv["工单号"]);
				SqlParameter[] odp = new SqlParameter[]
				{
					new SqlParameter("@进程状态",nv["进程状态"]),
					new SqlParameter("@状态原因",nv["状态原因"])
				};
				return objDB.ExecSqlCommand(cmdSql, odp);
			}
			else
			{
				// A non-empty 预约上门时间 is also written, so an empty appointment field leaves the
				// stored appointment time unchanged.
				cmdSql = string.Format(
					"UPDATE SGD_工单信息 SET 工单状态=5 WHERE 工单号='{0}' AND 工单状态<2;" +
					"UPDATE SGD_工单信息 SET 进程状态=@进程状态,状态原因=@状态原因,预约上门时间=@预约上门时间 WHERE 工单号='{0}'", nv["工单号"]);
				SqlParameter[] odp = new SqlParameter[]
				{
					new SqlParameter("@进程状态",nv["进程状态"]),
					new SqlParameter("@状态原因",nv["状态原因"]),
					new SqlParameter("@预约上门时间",nv["预约上门时间"])
				};
				return objDB.ExecSqlCommand(cmdSql, odp);
			}
		}
		#endregion
		#region 01.03 工单费用
		/// <summary>工单费用-增加</summary>
		public static bool WOExpense_Add(DbOperator objDB, NameValueCollection nv)
		{
			// For 费用名称 "1" with a 服务方式2 chosen, the order's 服务方式 and 服务方式0 are both overwritten
			// with that value. A failed update stops the add.
			if (nv["费用名称"] == "1" && !string.IsNullOrEmpty(nv["服务方式2"]))
			{//如果费用为服务费时，服务方式重新记录
				if (!objDB.ExecSqlCommand(string.Format(
					"UPDATE SGD_工单信息 SET 服务方式={0},服务方式0={0} WHERE 工单号='{1}'", nv["服务方式2"], nv["工单号"])))
					return false;
				// 服务方式2 is removed from nv in place, so any later processing of the same
				// collection no longer sees it.
				nv.Remove("服务方式2");
			}
			int corpid = EaUser.Instance.CorpID;
			// The first-level audit tip is raised only if WOExpenseAudit1 has BTip set and names a
			// person or role; otherwise the add succeeds without a tip.
			BizPerson bp = CorpCache.Get(corpid).GetBizPerson("WOExpenseAudit1");
			if (bp.BTip && !(string.IsNullOrEmpty(bp.PersonsID) && string.IsNullOrEmpty(bp.RolesID)))
			{
				int tipId = MsgTip.InsertTip_Some(MsgTip.TipType.消息, corpid, bp.PersonsID, null, bp.RolesID,
					"工单费用审核(一)", nv["费用说明"], "<BIZ>/hdgrid/hdgrid.aspx?fc=GD_ExpenseAudit1");
				if (tipId > 0)
					if (objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单费用 SET TipID={0} WHERE ID={1}", tipId, nv["ID"])))
						return true;
				// Reached only when tip creation or the TipID update failed.
				return false;
			}
			return true;
		}
		/// <summary>工单费用 一级审核</summary>
		public static bool WOExpense_Audit1(DbOperator objDB, NameValueCollection nv, string keyWhere)
		{
			// This is the first level of a three-level chain. Each level first disables the tip
			// that brought the expense to it. If the level's own 审核结果 field is "0", the expense
			// goes back with 状态 1; otherwise it moves forward.
			bool b = true;
			string tipId = objDB.ExecuteScalarForNotNull("SELECT TipID FROM SGD_工单费用 WHERE " + keyWhere);
			if (!string.IsNullOrEmpty(tipId))
			{
				b = objDB.ExecSqlCommand("UPDATE CO_MsgTip SET Enabled=0 WHERE ID=" + tipId);
				if (!b) return false;
			}
			//审核不通过，直接退回
			if (nv["审核结果1"] == "0")
			{
				return objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单费用 SET 状态=1 WHERE {0}", keyWhere));
			}
			else
			{
				int corpid = EaUser.Instance.CorpID;
				BizPerson bp = CorpCache.Get(corpid).GetBizPerson("WOExpenseAudit2");
				// When level two (WOExpenseAudit2) is enabled, a pass gives 状态 3, after a
				// level-two tip is raised if one is configured. When level two is disabled, the
				// chain ends here with 状态 5. Example: result "1" with level two enabled and a role
				// set gives a new tip, a new TipID and 状态 3.
				if (bp.BEnabled)
				{
					//二级审核通过且有配置消息通知，发消息
					if (bp.BTip && !(string.IsNullOrEmpty(bp.PersonsID) && string.IsNullOrEmpty(bp.RolesID)))
					{
						string content = objDB.ExecuteScalarForNotNull(string.Format("SELECT 费用说明 FROM SGD_工单费用 WHERE {0}", keyWhere));
						int txId = MsgTip.InsertTip_Some(MsgTip.TipType.消息, corpid, bp.PersonsID, null, bp.RolesID,
							"工单费用审核(二)", content, "<BIZ>/hdgrid/hdgrid.aspx?fc=GD_ExpenseAudit2");
						// A tip ID of zero or less is not a failure at this point, unlike in the
						// Add handlers; the status still advances, but TipID keeps the old,
						// already disabled tip.
						if (txId > 0)
						{
							b = objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单费用 SET TipID={0} WHERE {1}", txId, keyWhere));
							if (!b) return false;
						}
					}
					//最后修改工单费用状态
					return objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单费用 SET 状态=3 WHERE {0}", keyWhere));
				}
				else
				{//直接退回工单费用状态
					return objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单费用 SET 状态=5 WHERE {0}", keyWhere));
				}
			}
		}
		/// <summary>工单费用 二级审核</summary>
		public static bool WOExpense_Audit2(DbOperator objDB, NameValueCollection nv, string keyWhere)
		{
			// Same steps as WOExpense_Audit1, one level on: the 审核结果2 field decides, and
			// WOExpenseAudit3 is checked as the next level.
			bool b = true;
			string tipId = objDB.ExecuteScalarForNotNull("SELECT TipID FROM SGD_工单费用 WHERE " + keyWhere);
			if (!string.IsNullOrEmpty(tipId))
			{
				b = objDB.ExecSqlCommand("UPDATE CO_MsgTip SET Enabled=0 WHERE ID=" + tipId);
				if (!b) return false;
			}
			//审核不通过，直接退回
			if (nv["审核结果2"] == "0")
			{
				return objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单费用 SET 状态=1 WHERE {0}", keyWhere));
			}
			else
			{
				int corpid = EaUser.Instance.CorpID;
				BizPerson bp = CorpCache.Get(corpid).GetBizPerson("WOExpenseAudit3");
				// If level three is enabled, a pass gives 状态 4 and a level-three tip. If it is
				// disabled, a pass is final with 状态 5.
				if (bp.BEnabled)
				{
					//三级审核通过且有配置消息通知，发消息
					if (bp.BTip && !(string.IsNullOrEmpty(bp.PersonsID) && string.IsNullOrEmpty(bp.RolesID)))
					{
						string content = objDB.ExecuteScalarForNotNull(string.Format("SELECT 费用说明 FROM SGD_工单费用 WHERE {0}", keyWhere));
						int txId = MsgTip.InsertTip_Some(MsgTip.TipType.消息, corpid, bp.PersonsID, null, bp.RolesID,
							"工单费用审核(三)", content, "<BIZ>/hdgrid/hdgrid.aspx?fc=GD_ExpenseAudit3");
						if (txId > 0)
						{
							b = objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单费用 SET TipID={0} WHERE {1}", txId, keyWhere));
							if (!b) return false;
						}
					}
					//最后修改工单费用状态
					return objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单费用 SET 状态=4 WHERE {0}", keyWhere));
				}
				else
				{//直接退回工单费用状态
					return objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单费用 SET 状态=5 WHERE {0}", keyWhere));
				}
			}
		}
		/// <summary>工单费用 三级审核</summary>
		public static bool WOExpense_Audit3(DbOperator objDB, NameValueCollection nv, string keyWhere)
		{
			// Last level: after the tip is disabled, 审核结果3 "0" gives 状态 1, and any other value
			// gives 状态 5 with no further tip.
			bool b = true;
			string tipId = objDB.ExecuteScalarForNotNull("SELECT TipID FROM SGD_工单费用 WHERE " + keyWhere);
			if (!string.IsNullOrEmpty(tipId))
			{
				b = objDB.ExecSqlCommand("UPDATE CO_MsgTip SET Enabled=0 WHERE ID=" + tipId);
				if (!b) return false;
			}
			//审核不通过，直接退回
			if (nv["审核结果3"] == "0")
			{
				return objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单费用 SET 状态=1 WHERE {0}", keyWhere));
			}
			else
			{
				//直接退回工单费用状态
				b = objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单费用 SET 状态=5 WHERE {0}", keyWhere));
				// A pass at level three is always final, so no BizPerson lookup happens here.
				if (!b) return false;

				return true;
			}
		}
		#endregion
		#region 01.04 特殊申请
		/// <summary>特殊申请-增加</summary>
		public static bool SpecialApply_Add(DbOperator objDB, NameValueCollection nv)
		{
			EaUser ea = EaUser.Instance;
			// Attachments for this order that the current user uploaded under 业务类型 1 and that have
			// no 业务单号 yet are first bound to the new request by writing its ID into 业务单号. If that
			// update fails, the add stops before any tip is made.
			if (!objDB.ExecSqlCommand(string.Format(
				"UPDATE SGD_工单附件 SET 业务单号='{0}' WHERE 工单号='{1}' AND 业务类型=1 AND 业务单号 IS NULL AND UserID={2}",
				nv["ID"], nv["工单号"], ea.UserID))) return false;

			BizPerson bp = CorpCache.Get(ea.CorpID).GetBizPerson("SpecialApplyAudit1");//特殊申请-一级审核
			// Unlike the other Add handlers, this one also handles a null BizPerson by skipping
			// the tip.
			if (bp != null && bp.BTip && !(string.IsNullOrEmpty(bp.PersonsID) && string.IsNullOrEmpty(bp.RolesID)))
			{
				int tipId = MsgTip.InsertTip_Some(MsgTip.TipType.消息, ea.CorpID, bp.PersonsID, null, bp.RolesID,
					"特殊申请审核（一）", nv["申请说明"], "<BIZ>/hdgrid/hdgrid.aspx?fc=GD_SpecialApplyAudit1");
				if (tipId > 0)
					if (objDB.ExecSqlCommand(string.Format("UPDATE SGD_特殊申请 SET TipID={0} WHERE ID={1}", tipId, nv["ID"])))
						return true;
				return false;
			}
			return true;
		}
		/// <summary>特殊申请 一级审核</summary>
		public static bool SpecialApply_Audit1(DbOperator objDB, NameValueCollection nv, string keyWhere)
		{
			// Works as the single entry point for all three levels. A submitted 审核结果2 sends the
			// call to SpecialApply_Audit2, otherwise a 审核结果3 sends it to SpecialApply_Audit3. Only
			// when neither is present does the level-one logic below run.
			if (!string.IsNullOrEmpty(nv["审核结果2"]))
			{
				return SpecialApply_Audit2(objDB, nv, keyWhere);
			}
			else if (!string.IsNullOrEmpty(nv["审核结果3"]))
			{
				return SpecialApply_Audit3(objDB, nv, keyWhere);
			}
			else
			{
				bool b = true;
				string tipId = objDB.ExecuteScalarForNotNull("SELECT TipID FROM SGD_特殊申请 WHERE " + keyWhere);
				if (!string.IsNullOrEmpty(tipId))
				{
					b = objDB.ExecSqlCommand("UPDATE CO_MsgTip SET Enabled=0 WHERE ID=" + tipId);
					if (!b) return false;
				}
				//审核不通过，直接退回
				if (nv["审核结果1"] == "0")
				{
					return objDB.ExecSqlCommand(string.Format("UPDATE SGD_特殊申请 SET 状态=1 WHERE {0}", keyWhere));
				}
				else
				{
					int corpid = EaUser.Instance.CorpID;
					BizPerson bp = CorpCache.Get(corpid).GetBizPerson("SpecialApplyAudit2");
					// The level-one pass depends on SpecialApplyAudit2, as in the expense chain:
					// if enabled, 状态 becomes 3 and a tip is raised when configured; if disabled,
					// level one is final.
					if (bp.BEnabled)
					{
						//二级审核通过且有配置消息通知，发消息
						if (bp.BTip && !(string.IsNullOrEmpty(bp.PersonsID) && string.IsNullOrEmpty(bp.RolesID)))
						{
							string content = objDB.ExecuteScalarForNotNull(string.Format("SELECT 申请说明 FROM SGD_特殊申请 WHERE {0}", keyWhere));
							int txId = MsgTip.InsertTip_Some(MsgTip.TipType.消息, corpid, bp.PersonsID, null, bp.RolesID,
								"特殊申请审核(二)", content, "<BIZ>/hdgrid/hdgrid.aspx?fc=GD_SpecialApplyAudit2");
							if (txId > 0)
							{
								b = objDB.ExecSqlCommand(string.Format("UPDATE SGD_特殊申请 SET TipID={0} WHERE {1}", txId, keyWhere));
								if (!b) return false;
							}
						}
						//最后修改特殊申请状态
						return objDB.ExecSqlCommand(string.Format("UPDATE SGD_特殊申请 SET 状态=3 WHERE {0}", keyWhere));
					}
					else
					{//直接退回特殊申请状态
						// A final pass sets 状态 5 and then does a follow-up write chosen by the
						// request's 申请类别.
						b = objDB.ExecSqlCommand(string.Format("UPDATE SGD_特殊申请 SET 状态=5 WHERE {0}", keyWhere));
						if (!b) return false;

						DataRow odr = objDB.ExecSqlForDataRow(string.Format("SELECT ID,单号,工单号,申请类别 FROM SGD_特殊申请 WHERE {0}", keyWhere));
						// Category "5" sets the order's 保修类型 to 0. Category "6" copies EXTS1,
						// EXTI1, EXTS2 and EXTN1 into a new 服务责任兑现 row with 状态 5, numbered from
						// the request's 单号 with ZRDX replaced by DXZR, so ZRDX0012 becomes
						// DXZR0012. Category "8" sets 工单状态 to -1. Any other category writes
						// nothing more and returns true.
						switch (odr["申请类别"].ToString())
						{
							case "5"://保修变更
								b = objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单信息 SET 保修类型=0 WHERE 工单号='{0}'", odr["工单号"]));
								break;
							case "6"://责任认定
								b = objDB.ExecSqlCommand(string.Format(
									"INSERT INTO SGD_服务责任兑现(单号,特殊申请,工单号,责任人编号,责任人,责任兑现金额,责任说明,提交人编号,提交人,提交时间,状态,CorpID) "+
									"SELECT '{0}',ID,EXTS1,EXTI1,EXTS2,EXTN1,申请说明,提交人编号,提交人,提交时间,5,CorpID FROM SGD_特殊申请 WHERE ID={1}",
									odr["单号"].ToString().Replace("ZRDX", "DXZR"), odr["ID"]));
								break;
							case "8"://一键完工
								b = objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单信息 SET 工单状态=-1 WHERE 工单号='{0}'", odr["工单号"]));
								break;
						}
						if (!b) return false;

						return true;
					}
				}
			}
		}
		/// <summary>特殊申请 二级审核</summary>
		public static bool SpecialApply_Audit2(DbOperator objDB, NameValueCollection nv, string keyWhere)
		{
			// Level two works like level one without the dispatch step: 审核结果2 "0" sends the
			// request back with 状态 1.
			bool b = true;
			string tipId = objDB.ExecuteScalarForNotNull("SELECT TipID FROM SGD_特殊申请 WHERE " + keyWhere);
			if (!string.IsNullOrEmpty(tipId))
			{
				b = objDB.ExecSqlCommand("UPDATE CO_MsgTip SET Enabled=0 WHERE ID=" + tipId);
				if (!b) return false;
			}
			//审核不通过，直接退回
			if (nv["审核结果2"] == "0")
			{
				return objDB.ExecSqlCommand(string.Format("UPDATE SGD_特殊申请 SET 状态=1 WHERE {0}", keyWhere));
			}
			else
			{
				int corpid = EaUser.Instance.CorpID;
				BizPerson bp = CorpCache.Get(corpid).GetBizPerson("SpecialApplyAudit3");
				// If SpecialApplyAudit3 is enabled, a pass gives 状态 4 and a level-three tip. If it
				// is disabled, this pass is final.
				if (bp.BEnabled)
				{
					//三级审核通过且有配置消息通知，发消息
					if (bp.BTip && !(string.IsNullOrEmpty(bp.PersonsID) && string.IsNullOrEmpty(bp.RolesID)))
					{
						string content = objDB.ExecuteScalarForNotNull(string.Format("SELECT 申请说明 FROM SGD_特殊申请 WHERE {0}", keyWhere));
						int txId = MsgTip.InsertTip_Some(MsgTip.TipType.消息, corpid, bp.PersonsID, null, bp.RolesID,
							"特殊申请审核(三)", content, "<BIZ>/hdgrid/hdgrid.aspx?fc=GD_SpecialApplyAudit3");
						if (txId > 0)
						{
							b = objDB.ExecSqlCommand(string.Format("UPDATE SGD_特殊申请 SET TipID={0} WHERE {1}", txId, keyWhere));
							if (!b) return false;
						}
					}
					//最后修改特殊申请状态
					return objDB.ExecSqlCommand(string.Format("UPDATE SGD_特殊申请 SET 状态=4 WHERE {0}", keyWhere));
				}
				else
				{//直接退回特殊申请状态
					b = objDB.ExecSqlCommand(string.Format("UPDATE SGD_特殊申请 SET 状态=5 WHERE {0}", keyWhere));
					if (!b) return false;

					// This category switch is the same as the ones in SpecialApply_Audit1 and
					// SpecialApply_Audit3, so a change to a category's effect has to be made in
					// all three.
					DataRow odr = objDB.ExecSqlForDataRow(string.Format("SELECT ID,单号,工单号,申请类别 FROM SGD_特殊申请 WHERE {0}", keyWhere));
					switch (odr["申请类别"].ToString())
					{
						case "5"://保修变更
							b = objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单信息 SET 保修类型=0 WHERE 工单号='{0}'", odr["工单号"]));
							break;
						case "6"://责任认定
							b = objDB.ExecSqlCommand(string.Format(
								"INSERT INTO SGD_服务责任兑现(单号,特殊申请,工单号,责任人编号,责任人,责任兑现金额,责任说明,提交人编号,提交人,提交时间,状态,CorpID) "+
								"SELECT '{0}',ID,EXTS1,EXTI1,EXTS2,EXTN1,申请说明,提交人编号,提交人,提交时间,5,CorpID FROM SGD_特殊申请 WHERE ID={1}",
								odr["单号"].ToString().Replace("ZRDX", "DXZR"), odr["ID"]));
							break;
						case "8"://一键完工
							b = objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单信息 SET 工单状态=-1 WHERE 工单号='{0}'", odr["工单号"]));
							break;
					}
					if (!b) return false;

					return true;
				}
			}
		}
		/// <summary>特殊申请 三级审核</summary>
		public static bool SpecialApply_Audit3(DbOperator objDB, NameValueCollection nv, string keyWhere)
		{
			// Level three is the last level: 审核结果3 "0" gives 状态 1, and any other value is a final
			// pass.
			bool b = true;
			string tipId = objDB.ExecuteScalarForNotNull("SELECT TipID FROM SGD_特殊申请 WHERE " + keyWhere);
			if (!string.IsNullOrEmpty(tipId))
			{
				b = objDB.ExecSqlCommand("UPDATE CO_MsgTip SET Enabled=0 WHERE ID=" + tipId);
				if (!b) return false;
			}
			//审核不通过，直接退回
			if (nv["审核结果3"] == "0")
			{
				return objDB.ExecSqlCommand(string.Format("UPDATE SGD_特殊申请 SET 状态=1 WHERE {0}", keyWhere));
			}
			else
			{
				b = objDB.ExecSqlCommand(string.Format("UPDATE SGD_特殊申请 SET 状态=5 WHERE {0}", keyWhere));
				if (!b) return false;

				DataRow odr = objDB.ExecSqlForDataRow(string.Format("SELECT ID,单号,工单号,申请类别 FROM SGD_特殊申请 WHERE {0}", keyWhere));
				switch (odr["申请类别"].ToString())
				{
					case "5"://保修变更
						b = objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单信息 SET 保修类型=0 WHERE 工单号='{0}'", odr["工单号"]));
						break;
					case "6"://责任认定
						b = objDB.ExecSqlCommand(string.Format(
							"INSERT INTO SGD_服务责任兑现(单号,特殊申请,工单号,责任人编号,责任人,责任兑现金额,责任说明,提交人编号,提交人,提交时间,状态,CorpID) "+
							"SELECT '{0}',ID,EXTS1,EXTI1,EXTS2,EXTN1,申请说明,提交人编号,提交人,提交时间,5,CorpID FROM SGD_特殊申请 WHERE ID={1}",
							odr["单号"].ToString().Replace("ZRDX", "DXZR"), odr["ID"]));
						break;
					case "8"://一键完工
						b = objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单信息 SET 工单状态=-1 WHERE 工单号='{0}'", odr["工单号"]));
						break;
				}
				if (!b) return false;

				return true;
			}
		}
		#endregion
		#region 01.05 工单配件
		/// <summary>工单配件-需求 </summary>
		public static string WOPartsApply(string wid)
		{
			// Submits all of the order's part requests that are still in 配件状态 0 in one transaction
			// on a new operator. On success it returns the per-part stock notes, one per line. On
			// failure it returns a specific error text, or 提交失败 if there is none.
			wid = (wid ?? "").Replace("'", "''");
			string s = "";
			bool b = true;
			EaUser ea = EaUser.Instance;
			DbOperator objDB = DbBridge.GetDbOperator();
			objDB.BeginTrans();
			try
			{
				// The loop body runs once. Each break leaves it early, so the finally block
				// decides commit or rollback from b.
				while (true)
				{
					#region 1 工单配件传递 SGD_工单配件申请()-->SGD_工单配件()
					DataTable dt = objDB.ExecSqlForTable(string.Format(
						"SELECT T.AI,T.备件,T.数量,T1.备件名称,T1.备件编码,T1.来源品牌 FROM SGD_工单配件申请 T INNER JOIN SBI_备件信息 T1 ON T1.CorpID={1} AND T.备件=T1.ID WHERE 工单号='{0}' AND 配件状态=0",
						wid, ea.CorpID));
					// With no pending requests joined to their part details, b becomes false, the
					// work rolls back and 无有效备件 is returned.
					if (dt == null || dt.Rows.Count == 0)
					{
						b = false;
						s = "无有效备件";
						break;
					}
					#endregion
					#region 2 检验工程师配件额度
					DataRow odr = objDB.ExecSqlForDataRow(string.Format("SELECT 保修类型,工程师编号,工程师,SubID FROM SGD_工单信息 WHERE 工单号='{0}'", wid));
					// config1 is the total value of the pending requests; for example, 2 × 30 + 1
					// × 45 = 105. config2 adds the engineer's credit line, deposit balance and
					// temporary allowance from SBE_工程师, which is read through a four-part
					// linked-server name, counting each null as 0.
					decimal config1 = Convert.ToDecimal(objDB.ExecuteScalar(string.Format("SELECT ISNULL(SUM(数量*单价),0) FROM SGD_工单配件申请 WHERE 配件状态=0 AND 工单号='{0}'", wid)));
					decimal config2 = Convert.ToDecimal(objDB.ExecuteScalar(string.Format(
						"SELECT ISNULL(备件领用信用额度,0)+ISNULL(押金余额,0)+ISNULL(临时额度,0) FROM LS_EAF.shfw_eaf.dbo.SBE_工程师 WHERE UserID={0}", odr["工程师编号"])));
					// When the requests cost more than the engineer's total, nothing is written
					// and the shortage message is returned.
					if (config1 > config2)
					{
						b = false;
						s = "对不起，工程师的配件申请额度不足，请先交纳配件款或申请临时额度！";
						break;
					}
					#endregion
					#region 3 申请配件的金额
					// One voucher is generated for the whole call, so every part request submitted
					// here shares the same 单号.
					string voucher = objDB.GetNewVoucher(
						"SQGD", "SGD_工单配件申请", "单号", 3, Util.GetVoucherSuf(ea), null/*取数时不指定公司*/);
					List<string> lt = new List<string>();
					List<string> txt = new List<string>();
					int numGot = 0, numNoGot = 0;
					//订单配件逐个检验------→ 工单配件
					foreach (DataRow odr_WOPart in dt.Rows)
					{
						// Available stock is the on-hand quantity in SCK_备件库存状况 minus the quantity
						// already held by requests in 配件状态 4. Both counts are limited to the
						// order's SubID subsidiary when the order has one.
						numGot = Convert.ToInt32(objDB.ExecuteScalar(
							string.Format("SELECT ISNULL(SUM(库存数量),0) FROM SCK_备件库存状况 WHERE 备件={0} AND CorpID={1}{2}",
							odr_WOPart["备件"], ea.CorpID, odr["SubID"] == DBNull.Value ? "" : " AND 子公司=" + odr["SubID"])) ?? 0);
						numNoGot = Convert.ToInt32(objDB.ExecuteScalar(
							string.Format("SELECT ISNULL(SUM(数量),0) FROM SGD_工单配件申请 WHERE 备件={0} AND 配件状态=4 AND CorpID={1}{2}",
							odr_WOPart["备件"], ea.CorpID, odr["SubID"] == DBNull.Value ? "" : " AND 子公司=" + odr["SubID"])) ?? 0);
						// Example: 3 requested, 5 on hand and 4 held leave 1 available, so the
						// request goes to 配件状态 1 with a 库存不足 note; 1 requested would go to 配件状态 4.
						// A null 保修类型 is written as SQL NULL into 保内保外.
						if (Convert.ToInt32(odr_WOPart["数量"]) > numGot - numNoGot)
						{
							b = objDB.ExecSqlCommandForAffectRow(string.Format(
								"UPDATE SGD_工单配件申请 SET 配件状态=1,金额=数量*单价,保内保外={1},需求人编号={2},需求人='{3}',单号='{4}',申请时间=GETDATE() WHERE AI={0}",
								odr_WOPart["AI"], string.IsNullOrEmpty(odr["保修类型"].ToString()) ? "NULL" : odr["保修类型"].ToString(),
								odr["工程师编号"], odr["工程师"], voucher)) > 0;
							// Each request update must affect at least one row; otherwise the loop
							// ends and the whole batch rolls back.
							if (!b) break;
							lt.Add(string.Format("[{0}]库存不足，备件状态为【待定购】", odr_WOPart["备件名称"]));
						}
						else
						{
							b = objDB.ExecSqlCommandForAffectRow(string.Format(
								"UPDATE SGD_工单配件申请 SET 配件状态=4,金额=数量*单价,保内保外={1},需求人编号={2},需求人='{3}',单号='{4}',申请时间=GETDATE() WHERE AI={0}",
								odr_WOPart["AI"], string.IsNullOrEmpty(odr["保修类型"].ToString()) ? "NULL" : odr["保修类型"].ToString(),
								odr["工程师编号"], odr["工程师"], voucher)) > 0;
							if (!b) break;
							lt.Add(string.Format("[{0}]有库存，备件状态为【待出库】", odr_WOPart["备件名称"]));
						}
						txt.Add(string.Format("{0} {1}", odr_WOPart["备件名称"], odr_WOPart["备件编码"]));
					}
					if (!b) break;

					//增加配件反馈
					string opID = objDB.GetNewID(ea.CorpID.ToString(), "SGD_进程反馈", "ID", 9, "CorpID=" + ea.CorpID);
					// A progress record with 进程状态 7 and 状态原因 5 lists each part as name and code,
					// separated by semicolons. The order's own process status is set to the same
					// pair in the same batch.
					string cmdSql = string.Format(
						"INSERT INTO SGD_进程反馈(ID,工单号,进程状态,状态原因,进程描述,反馈人编号,反馈人,反馈时间,CorpID)VALUES({0},'{1}',7,5,'{2}',{3},'{4}','{5}',{6})",
						opID, wid, string.Join(";", txt.ToArray()), ea.UserID, ea.UserName, DateTime.Now.ToString(), ea.CorpID);
					//修改工单状态为配件需求(7-5)
					cmdSql += string.Format(";UPDATE SGD_工单信息 SET 进程状态=7,状态原因=5 WHERE 工单号='{0}'", wid);
					b = objDB.ExecSqlCommand(cmdSql);
					if (!b) break;

					s = string.Join("\n", lt.ToArray());
					#endregion
					#region 4 扣工程师配件额度
					// The deduction of config1 from 押金余额 goes through StaticSqlDbOperator on the
					// common connection string, not through objDB. It runs last, after every objDB
					// write has succeeded.
					b = StaticSqlDbOperator.ExecSqlCommand(Common.EACommonConnStr,
						string.Format("UPDATE SBE_工程师 SET 押金余额=押金余额-{0} WHERE UserID={1}", config1, odr["工程师编号"]));
					if (!b) break;
					#endregion
					break;
				}
			}
			catch { b = false; }
			finally
			{
				// Commit or rollback is decided once, from b. Any exception is swallowed by the
				// catch above and leads to a rollback with the generic failure text.
				if (b) objDB.CommitTrans(); else objDB.RollTrans();
				objDB.Dispose();
				if (!b && string.IsNullOrEmpty(s)) s = "提交失败";
			}
			return s;
		}
		#endregion
		#region 01.06 模糊配件申请
		/// <summary>备件模糊申请增加</summary>
		public static bool FuzzyApply_Add(DbOperator objDB, NameValueCollection nv)
		{
			bool b = true;
			string cmdSql = "";
			EaUser ea = EaUser.Instance;
			// Records a progress entry with 进程状态 7 and 状态原因 4, and sets the order to the same pair
			// in one batch. The description joins 机器型号, 机器编号 and 申请时间 with spaces. A null order
			// number or user name is passed as DBNull.
			string pgID = objDB.GetNewID(ea.CorpID.ToString(), "SGD_进程反馈", "ID", 9, "CorpID=" + ea.CorpID);
			cmdSql = string.Format("INSERT INTO SGD_进程反馈(ID,工单号,进程状态,状态原因,进程描述,反馈人编号,反馈人,反馈时间,CorpID)VALUES({0},@工单号,7,4,@进程描述,{1},@反馈人,'{2}',{3})",
				pgID, ea.UserID, DateTime.Now.ToString(), ea.CorpID);
			//修改工单状态为配件需求(7-4)
			cmdSql += ";UPDATE SGD_工单信息 SET 进程状态=7,状态原因=4 WHERE 工单号=@工单号";
			SqlParameter[] odp = new SqlParameter[]
			{
				new SqlParameter("@工单号",(object)nv["工单号"] ?? DBNull.Value),
				new SqlParameter("@进程描述",string.Format("{0} {1} {2}", nv["机器型号"], nv["机器编号"], nv["申请时间"])),
				new SqlParameter("@反馈人",(object)ea.UserName ?? DBNull.Value)
			};
			b = objDB.ExecSqlCommand(cmdSql, odp);
			if (!b) return false;

			// The FuzzyPartApply setting is not checked for BEnabled or BTip, only for a
			// configured person or role. The tip body is the part name and its description.
			BizPerson bp = CorpCache.Get(ea.CorpID).GetBizPerson("FuzzyPartApply");
			if (!(string.IsNullOrEmpty(bp.PersonsID) && string.IsNullOrEmpty(bp.RolesID)))
			{
				int tipId = MsgTip.InsertTip_Some(MsgTip.TipType.消息, ea.CorpID, bp.PersonsID, null, bp.RolesID,
					"模糊备件申请", nv["备件名称"] + " " + nv["备件描述"], "<BIZ>/hdgrid/hdgrid.aspx?fc=BJ_FuzzyApply_Deal");
				if (tipId > 0)
					if (objDB.ExecSqlCommand(string.Format("UPDATE SGD_备件模糊申请 SET TipID={0} WHERE ID={1}", tipId, nv["ID"])))
						return true;
				return false;
			}
			return true;
		}
		/// <summary>备件模糊申请受理</summary>
		public static bool FuzzyApply_Deal(DbOperator objDB, NameValueCollection nv, string keyWhere)
		{
			// Turns a fuzzy part request into a concrete part request for the part chosen in
			// 指定备件ID, then disables the request's tip.
			bool b = true;
			EaUser ea = EaUser.Instance;
			string cmdSql = "";
			//从页面获取的参数
			#region 变量
			string 工单号 = "工单号";
			// These locals hold column names used to index the request row.
			string 申请数量 = "申请数量";
			// 指定备件ID is parsed as a 64-bit integer, so a missing value gives 0 and non-numeric
			// text throws. It is then removed from nv.
			string 指定备件ID = Convert.ToInt64(nv["指定备件ID"]).ToString();
			nv.Remove("指定备件ID");
			#endregion
			DataRow odrApply = objDB.ExecSqlForDataRow(string.Format("SELECT ID,工单号,申请数量,申请人编号,申请人,申请时间,CorpID FROM SGD_备件模糊申请 WHERE {0}", keyWhere));
			DataRow odrPart = objDB.ExecSqlForDataRow(string.Format("SELECT 进货价,零售单价,出库单价,出库单价2,出库单价3 FROM SBI_备件信息 WHERE ID={0}", 指定备件ID));
			DataRow odrRALVORIA = objDB.ExecSqlForDataRow(string.Format("SELECT 工单号,保修类型,工程师编号,工程师 FROM SGD_工单信息 WHERE 工单号='{0}'", odrApply[工单号]));
			#region 自动判断是否需要转模糊申请为配件申请
			decimal nj = 0;//出库单价
			// The engineer's limit is credit line + deposit + temporary allowance. 出库单价类别 picks
			// the price to check: "1" uses 出库单价, while "2" and "3" use 出库单价2 or 出库单价3 and fall
			// back to 出库单价 when that is null. Any other category leaves the price at 0.
			DataRow odrRALVORIA_Cash = objDB.ExecSqlForDataRow(string.Format(
				"SELECT ISNULL(备件领用信用额度,0)+ISNULL(押金余额,0)+ISNULL(临时额度,0) AS 申请额度,出库单价类别 FROM LS_EAF.shfw_eaf.dbo.SBE_工程师 WHERE UserID={0}", odrRALVORIA["工程师编号"]));
			decimal appliedMoney = Convert.ToDecimal(odrRALVORIA_Cash["申请额度"]);
			switch (odrRALVORIA_Cash["出库单价类别"].ToString())
			{
				case "1": nj = Convert.ToDecimal(odrPart["出库单价"]); break;
				case "2": nj = Convert.ToDecimal(odrPart["出库单价2"] != DBNull.Value ? odrPart["出库单价2"] : odrPart["出库单价"]); break;
				case "3": nj = Convert.ToDecimal(odrPart["出库单价3"] != DBNull.Value ? odrPart["出库单价3"] : odrPart["出库单价"]); break;
			}
			// Example: 3 units at 40 come to 120, and with a limit of 100 the method returns false
			// before anything is written.
			nj = Convert.ToInt32(odrApply[申请数量]) * nj;

			if (nj > appliedMoney) return false;	//申请总价超出工程师额度
			#endregion
			// Stock is counted for the whole company here, without the subsidiary filter used by
			// WOPartsApply and FuzzyApply_Deal2.
			int numGot = Convert.ToInt32(objDB.ExecuteScalar(string.Format(
				"SELECT ISNULL(SUM(库存数量),0) FROM SCK_备件库存状况 WHERE 备件={0} AND CorpID={1}", 指定备件ID, ea.CorpID)) ?? 0);
			int numNoGot = Convert.ToInt32(objDB.ExecuteScalar(string.Format(
				"SELECT ISNULL(SUM(数量),0) FROM SGD_工单配件申请 WHERE 备件={0} AND 配件状态=4 AND CorpID={1}", 指定备件ID, ea.CorpID)) ?? 0);
			string voucher = objDB.GetNewVoucher("SQGD", "SGD_工单配件申请", "单号", 3, Util.GetVoucherSuf(ea), null/*取数时不指定公司*/);
			cmdSql = string.Format(
				"INSERT INTO SGD_工单配件申请(单号,工单号,备件,数量,单价,订购单价,金额,保内保外,需求人编号,需求人,申请人编号,申请人,申请时间,配件状态,模糊申请ID,CorpID)\r\n" +
				"                                VALUES(@单号,@工单号,@备件,@数量,@单价,@订购单价,@金额,@保内保外,@需求人编号,@需求人,@申请人编号,@申请人,GETDATE(),@配件状态,@模糊申请ID,@CorpID)");
			// The stored 单价 and 金额 always use 出库单价, whichever price was used for the limit check.
			// 配件状态 is 1 when the quantity is more than on-hand minus held stock, and 4 otherwise.
			SqlParameter[] odp = new SqlParameter[]
			{
				new SqlParameter("@单号",voucher),
				new SqlParameter("@工单号",odrApply[工单号]),
				new SqlParameter("@备件",指定备件ID),
				new SqlParameter("@数量",odrApply[申请数量]),
				new SqlParameter("@单价",odrPart["出库单价"]),
				new SqlParameter("@订购单价",odrPart["进货价"]),
				new SqlParameter("@金额",Convert.ToInt16(odrApply[申请数量])*Convert.ToDecimal(odrPart["出库单价"])),
				new SqlParameter("@保内保外",odrRALVORIA["保修类型"]),
				new SqlParameter("@需求人编号",odrRALVORIA["工程师编号"]),
				new SqlParameter("@需求人",odrRALVORIA["工程师"]),
				new SqlParameter("@申请人编号",odrApply["申请人编号"]),
				new SqlParameter("@申请人",odrApply["申请人"]),
				new SqlParameter("@配件状态",Convert.ToInt32(odrApply[申请数量]) > numGot - numNoGot ? 1 : 4),
				new SqlParameter("@模糊申请ID",odrApply["ID"]),
				new SqlParameter("@CorpID",odrApply["CorpID"])
			};
			b = objDB.ExecSqlCommandForAffectRow(cmdSql, odp) > 0;
			if (!b) return b;
			// After a successful insert, the fuzzy request's tip is disabled. An empty TipID
			// leaves nothing to disable.
			string tipId = objDB.ExecuteScalarForNotNull("SELECT TipID FROM SGD_备件模糊申请 WHERE " + keyWhere);
			if (!string.IsNullOrEmpty(tipId))
			{
				b = objDB.ExecSqlCommand(string.Format("UPDATE CO_MsgTip SET Enabled=0 WHERE ID={0};", tipId));
				if (!b) return b;
			}
			return true;
		}
		/// <summary>备件模糊申请受理[替代方法，兼容上一方法]</summary>
		public static string FuzzyApply_Deal2(DbOperator objDB, NameValueCollection nv, string keyWhere)
		{
			// Same conversion as FuzzyApply_Deal, but it returns a message that is empty on
			// success. It takes 指定备件ID as text without parsing it, and it carries the request's
			// 子公司 into both stock counts and the new row.
			bool b = true;
			string s = "";
			EaUser ea = EaUser.Instance;
			string cmdSql = "";
			//从页面获取的参数
			#region 变量
			string 工单号 = "工单号";
			string 申请数量 = "申请数量";
			string 指定备件ID = nv["指定备件ID"];
			nv.Remove("指定备件ID");
			#endregion
			DataRow odrApply = objDB.ExecSqlForDataRow(string.Format("SELECT ID,工单号,申请数量,申请人编号,申请人,申请时间,CorpID,子公司 FROM SGD_备件模糊申请 WHERE {0}", keyWhere));
			DataRow odrPart = objDB.ExecSqlForDataRow(string.Format("SELECT 进货价,零售单价,出库单价,出库单价2,出库单价3 FROM SBI_备件信息 WHERE ID={0}", 指定备件ID));
			DataRow odrRALVORIA = objDB.ExecSqlForDataRow(string.Format("SELECT 工单号,保修类型,工程师编号,工程师 FROM SGD_工单信息 WHERE 工单号='{0}'", odrApply[工单号]));
			#region 自动判断是否需要转模糊申请为配件申请
			decimal nj = 0;//出库单价
			DataRow odrRALVORIA_Cash = objDB.ExecSqlForDataRow(string.Format(
				"SELECT ISNULL(备件领用信用额度,0)+ISNULL(押金余额,0)+ISNULL(临时额度,0) AS 申请额度,出库单价类别 FROM LS_EAF.shfw_eaf.dbo.SBE_工程师 WHERE UserID={0}", odrRALVORIA["工程师编号"]));
			decimal appliedMoney = Convert.ToDecimal(odrRALVORIA_Cash["申请额度"]);
			switch (odrRALVORIA_Cash["出库单价类别"].ToString())
			{
				case "1": nj = Convert.ToDecimal(odrPart["出库单价"]); break;
				case "2": nj = Convert.ToDecimal(odrPart["出库单价2"] != DBNull.Value ? odrPart["出库单价2"] : odrPart["出库单价"]); break;
				case "3": nj = Convert.ToDecimal(odrPart["出库单价3"] != DBNull.Value ? odrPart["出库单价3"] : odrPart["出库单价"]); break;
			}
			nj = Convert.ToInt32(odrApply[申请数量]) * nj;

			// A shortage returns the message before any write, as WOPartsApply does.
			if (nj > appliedMoney)
			{
				b = false;
				s = "对不起，工程师的配件申请额度不足，请先交纳配件款或申请临时额度！";
				return s;
			}
			#endregion
			int numGot = Convert.ToInt32(objDB.ExecuteScalar(string.Format(
				"SELECT ISNULL(SUM(库存数量),0) FROM SCK_备件库存状况 WHERE 备件={0} AND CorpID={1}{2}",
					指定备件ID, ea.CorpID, odrApply["子公司"] == DBNull.Value ? "" : " AND 子公司=" + odrApply["子公司"])) ?? 0);
			int numNoGot = Convert.ToInt32(objDB.ExecuteScalar(string.Format(
				"SELECT ISNULL(SUM(数量),0) FROM SGD_工单配件申请 WHERE 备件={0} AND 配件状态=4 AND CorpID={1}{2}",
					指定备件ID, ea.CorpID, odrApply["子公司"] == DBNull.Value ? "" : " AND 子公司=" + odrApply["子公司"])) ?? 0);
			string voucher = objDB.GetNewVoucher("SQGD", "SGD_工单配件申请", "单号", 3, Util.GetVoucherSuf(ea), null/*取数时不指定公司*/);
			cmdSql = string.Format(
				"INSERT INTO SGD_工单配件申请(单号,工单号,备件,数量,单价,订购单价,金额,保内保外,需求人编号,需求人,申请人编号,申请人,申请时间,配件状态,模糊申请ID,CorpID,子公司)\r\n" +
				"                                VALUES(@单号,@工单号,@备件,@数量,@单价,@订购单价,@金额,@保内保外,@需求人编号,@需求人,@申请人编号,@申请人,GETDATE(),@配件状态,@模糊申请ID,@CorpID,@子公司)");
			SqlParameter[] odp = new SqlParameter[]
			{
				new SqlParameter("@单号",voucher),
				new SqlParameter("@工单号",odrApply[工单号]),
				new SqlParameter("@备件",指定备件ID),
				new SqlParameter("@数量",odrApply[申请数量]),
				new SqlParameter("@单价",odrPart["出库单价"]),
				new SqlParameter("@订购单价",odrPart["进货价"]),
				new SqlParameter("@金额",Convert.ToInt16(odrApply[申请数量])*Convert.ToDecimal(odrPart["出库单价"])),
				new SqlParameter("@保内保外",odrRALVORIA["保修类型"]),
				new SqlParameter("@需求人编号",odrRALVORIA["工程师编号"]),
				new SqlParameter("@需求人",odrRALVORIA["工程师"]),
				new SqlParameter("@申请人编号",odrApply["申请人编号"]),
				new SqlParameter("@申请人",odrApply["申请人"]),
				new SqlParameter("@配件状态",Convert.ToInt32(odrApply[申请数量]) > numGot - numNoGot ? 1 : 4),
				new SqlParameter("@模糊申请ID",odrApply["ID"]),
				new SqlParameter("@CorpID",odrApply["CorpID"]),
				new SqlParameter("@子公司",odrApply["子公司"])
			};
			b = objDB.ExecSqlCommandForAffectRow(cmdSql, odp) > 0;
			// A failed insert sets the failure text but does not return early. The tip is still
			// disabled, and the caller learns of the failure only from the returned text.
			if (!b)
			{
				s = "受理失败！";
			}

			string tipId = objDB.ExecuteScalarForNotNull("SELECT TipID FROM SGD_备件模糊申请 WHERE " + keyWhere);
			if (!string.IsNullOrEmpty(tipId))
			{
				b = objDB.ExecSqlCommand(string.Format("UPDATE CO_MsgTip SET Enabled=0 WHERE ID={0};", tipId));
				if (!b)
				{
					s = "受理失败！";
				}
			}
			return s;
		}
		#endregion
		#region 01.07 工单审核
		/// <summary>工单审核-增加</summary>
		public static bool WOAudit_Add(DbOperator objDB, NameValueCollection nv)
		{
			// Writes the audit onto the order and sets 工单状态 to 14 whatever the result. 审核通过 is 1
			// only when 审核结果 is "1", and the order number is embedded in the statement text.
			string cmdSql = string.Format(
				"UPDATE SGD_工单信息 SET 系统单号=@系统单号,审核结果=@审核结果,审核措施类别=@审核措施类别,审核人编号=@审核人编号,审核人=@审核人,审核时间=@审核时间,审核通过={0},工单状态={1} " +
				 "WHERE 工单号='{2}'",
				nv["审核结果"] == "1" ? 1 : 0,
				14, nv["工单号"]);
			SqlParameter[] odp = new SqlParameter[]
			{
				new SqlParameter("@系统单号",nv["系统单号"]),
				new SqlParameter("@审核结果",nv["审核结果"]),
				new SqlParameter("@审核措施类别",nv["措施类别"]),
				new SqlParameter("@审核人编号",nv["审核人编号"]),
				new SqlParameter("@审核人",nv["审核人"]),
				new SqlParameter("@审核时间",DateTime.Now)
			};
			bool b = objDB.ExecSqlCommandForAffectRow(cmdSql, odp) > 0;
			if (!b) return b;

			// The 审核结果 value is also an ID into SBI_审核结果. That row's 激励金额, with null counted as 0,
			// decides whether a 正负激励 row is created. Its sign gives 激励类型: −20 gives −1, and 15
			// gives 1.
			DataRow odr = objDB.ExecSqlForDataRow(string.Format("SELECT 审核结果,激励金额,是否可以申诉 FROM LS_EAF.shfw_eaf.dbo.SBI_审核结果 WHERE ID={0}", nv["审核结果"]));
			float incentiveOrPenalty = Convert.ToSingle(odr["激励金额"] == DBNull.Value ? 0 : odr["激励金额"]);
			if (incentiveOrPenalty != 0F)
			{
				DataRow orr = objDB.ExecSqlForDataRow(string.Format("SELECT 工程师编号,工程师 FROM SGD_工单信息 WHERE 工单号='{0}'", nv["工单号"]));
				// An order without an engineer skips the incentive, the tip and the settlement
				// call, and returns true.
				if (string.IsNullOrEmpty(orr["工程师编号"].ToString())) return true;

				EaUser ea = EaUser.Instance;
				cmdSql = string.Format(
					"INSERT INTO SGD_正负激励(ID,工单号,激励对象编号,激励对象,激励类型,激励原因,激励金额,激励说明,提交人编号,提交人,提交时间,处理状态,CorpID)" +
					"VALUES(@ID,@工单号,@激励对象编号,@激励对象,@激励类型,@激励原因,@激励金额,@激励说明,@提交人编号,@提交人,@提交时间,0,@CorpID)");
				string tableid = objDB.GetNewID(ea.CorpID.ToString(), "SGD_正负激励", "ID", 9, "CorpID=" + ea.CorpID);
				odp = new SqlParameter[]
				{
					new SqlParameter("@ID",tableid),
					new SqlParameter("@工单号",nv["工单号"]),
					new SqlParameter("@激励对象编号",orr["工程师编号"]),
					new SqlParameter("@激励对象",orr["工程师"]),
					new SqlParameter("@激励类型",incentiveOrPenalty < 0 ? -1 : 1),
					new SqlParameter("@激励原因",2),	//审核激励原因为质量问题，直接采用此编号
					new SqlParameter("@激励金额",incentiveOrPenalty),
					new SqlParameter("@激励说明",odr["审核结果"]),
					new SqlParameter("@提交人编号",ea.UserID),
					new SqlParameter("@提交人",ea.UserName),
					new SqlParameter("@提交时间",DateTime.Now),
					new SqlParameter("@CorpID",ea.CorpID)
				};
				b = objDB.ExecSqlCommandForAffectRow(cmdSql, odp) > 0;
				if (!b) { return b; }
				//增加消息通知
				BizPerson bp = CorpCache.Get(ea.CorpID).GetBizPerson("ZFIncentiveAudit");
				// The ZFIncentiveAudit tip needs BEnabled and BTip and a person or role. Its body
				// is "工单审核-" followed by the audit result text.
				if (bp.BEnabled && bp.BTip && !(string.IsNullOrEmpty(bp.PersonsID) && string.IsNullOrEmpty(bp.RolesID)))
				{
					int tipId = MsgTip.InsertTip_Some(MsgTip.TipType.消息, ea.CorpID, bp.PersonsID, null, bp.RolesID,
						"正负激励审核", string.Format("{0}-{1}", "工单审核", odr["审核结果"]), "<BIZ>/hdgrid/hdgrid.aspx?fc=GD_ZFIncentiveAudit");
					if (tipId > 0)
					{
						b = objDB.ExecSqlCommand(string.Format("UPDATE SGD_正负激励 SET TipID={0} WHERE ID={1}", tipId, tableid));
						if (!b) { return b; }
					}
				}
			}
			//已发送审核短信的工单，审核不通过后修改工单后审核，状态重新为未发送的修改为已发送
			if (b && nv["审核结果"] == "1" && nv["工单号"].IndexOf("-") == -1)
				AI_CW.WOSettle2(nv["工单号"], false, objDB);
			// Before this line, a passing audit ("1") of an order number without a hyphen has been
			// passed to AI_CW.WOSettle2 with false and the same operator; that call's result is
			// not checked.
			return b;
		}
		/// <summary>工单审核-删除</summary>
		public static bool WOAudit_Del(DbOperator objDB, string keyWhere)
		{
			// Deleting an audit is refused with false once the order's 工单状态 is above 14.
			DataRow odr = objDB.ExecSqlForDataRow(string.Format("SELECT ID,工单号 FROM SGD_工单审核 WHERE {0}", keyWhere));
			if (Convert.ToInt32(objDB.ExecuteScalar(string.Format("SELECT 工单状态 FROM SGD_工单信息 WHERE 工单号='{0}'", odr["工单号"]))) > 14) return false;

			// The newest remaining audit by 审核时间 is written back onto the order. If none is left,
			// the audit fields are cleared and 工单状态 returns to 12. Either update applies only
			// while 工单状态 is below 16.
			DataRow editor = objDB.ExecSqlForDataRow(string.Format("SELECT * FROM SGD_工单审核 WHERE 工单号='{0}' AND ID<>{1} ORDER BY 审核时间 DESC", odr["工单号"], odr["ID"]));
			if (editor == null)
			{
				return objDB.ExecSqlCommand(string.Format(
					"UPDATE SGD_工单信息 SET 审核结果=NULL,审核措施类别=NULL,审核人编号=NULL,审核人=NULL,审核时间=NULL,审核通过=NULL,工单状态=12 WHERE 工单号='{0}' AND 工单状态<16",
					odr["工单号"]));
			}
			else
			{
				string cmdSql = string.Format(
					"UPDATE SGD_工单信息 SET 系统单号=@系统单号,审核结果=@审核结果,审核措施类别=@审核措施类别,审核人编号=@审核人编号,审核人=@审核人,审核时间=@审核时间,审核通过={0},工单状态={1} " +
					 "WHERE 工单号='{2}' AND 工单状态<16",
					editor["审核结果"].ToString() == "1" ? 1 : 0, 14, odr["工单号"]);
				SqlParameter[] odp = new SqlParameter[]
				{
					new SqlParameter("@系统单号",editor["系统单号"]),
					new SqlParameter("@审核结果",editor["审核结果"]),
					new SqlParameter("@审核措施类别",editor["措施类别"]),
					new SqlParameter("@审核人编号",editor["审核人编号"]),
					new SqlParameter("@审核人",editor["审核人"]),
					new SqlParameter("@审核时间",editor["审核时间"])
				};
				return objDB.ExecSqlCommandForAffectRow(cmdSql, odp) > 0;
			}
		}
		#endregion
		#region 01.08 工单派工
		/// <summary>工单派单 </summary>
		public static string WODispatch(string gids, string userID)
		{
			// Dispatches every semicolon-separated order to one engineer in a single transaction
			// on a new operator. Blank entries are skipped.
			bool b = true;
			string cmdSql = "";
			EaUser ea = EaUser.Instance;
			DbOperator objDB = DbBridge.GetDbOperator();
			// The engineer's PersonName is read before the transaction from ZZ_Person through a
			// linked-server name. userID must parse as a 64-bit integer, or the call throws before
			// any write.
			DataRow odrRALVORIA = objDB.ExecSqlForDataRow(string.Format("SELECT PersonName FROM LS_EAF.shfw_eaf.dbo.ZZ_Person WHERE UserID={0}", Convert.ToInt64(userID)));
			objDB.BeginTrans();
			// The loop runs once. A failed order breaks out of the foreach, the outer break then
			// ends the loop, and the whole batch rolls back.
			while (true)
			{
				string[] arr = gids.Split(';');
				foreach (string gid in arr)
				{
					if (string.IsNullOrEmpty(gid.Trim())) continue;
					cmdSql = string.Format(
						"UPDATE SGD_工单信息 SET 工单状态=5,工程师编号=@工程师编号,工程师=@工程师,派单人编号=@派单人编号,派单人=@派单人,派单时间=@派单时间 WHERE 工单号='{0}'", gid.Replace("'", "''"));
					SqlParameter[] odp = new SqlParameter[]
					{
						new SqlParameter("@工程师编号",userID),
						new SqlParameter("@工程师",odrRALVORIA["PersonName"]),
						new SqlParameter("@派单人编号",ea.UserID),
						new SqlParameter("@派单人",ea.UserName),
						new SqlParameter("@派单时间",DateTime.Now)
					};
					// Each order must be updated to 工单状态 5 with the engineer, dispatcher and time,
					// and must get a 工单派工 row with 是否改派 0 and a new PG voucher. Zero affected rows
					// at either step stops the batch.
					b = objDB.ExecSqlCommandForAffectRow(cmdSql, odp) > 0;
					if (!b) { break; }

					string voucher = objDB.GetNewVoucher("PG", "SGD_工单派工", "单号", 4, Util.GetVoucherSuf(ea), null/*取数时不指定公司*/);
					string gdType = objDB.ExecuteScalarForNotNull(string.Format("SELECT 工单类别 FROM SGD_工单信息 WHERE 工单号='{0}'", gid.Replace("'", "''")));
					cmdSql = "INSERT INTO SGD_工单派工(单号,工单类别,工单号,工程师编号,工程师,是否改派,是否自动派单,派单人编号,派单人,派单时间,CorpID)VALUES(@单号,@工单类别,@工单号,@工程师编号,@工程师,0,0,@派单人编号,@派单人,@派单时间,@CorpID)";
					odp = new SqlParameter[]
					{
						new SqlParameter("@单号",voucher),
						new SqlParameter("@工单类别",gdType),
						new SqlParameter("@工单号",gid),
						new SqlParameter("@工程师编号",userID),
						new SqlParameter("@工程师",odrRALVORIA["PersonName"]),
						new SqlParameter("@派单人编号",ea.UserID),
						new SqlParameter("@派单人",ea.UserName),
						new SqlParameter("@派单时间",DateTime.Now),
						new SqlParameter("@CorpID",ea.CorpID)
					};
					b = objDB.ExecSqlCommandForAffectRow(cmdSql, odp) > 0;
					if (!b) break;
				}
				break;
			}
			if (b) objDB.CommitTrans(); else objDB.RollTrans();
			objDB.Dispose();
			// Returns an empty string on success and a retry message on failure.
			if (b) return ""; else return "派工失败，请重试！";
		}
		/// <summary>改派工程师</summary>
		public static string WOChangeDispatch(string gid, string userID, string cause)
		{
			// Reassigns one order to another engineer without changing 工单状态. The 工单派工 row gets
			// 是否改派 1 and the given reason.
			bool b = true;
			string cmdSql = "";
			EaUser ea = EaUser.Instance;
			DbOperator objDB = DbBridge.GetDbOperator();
			try
			{
				DataRow odrRALVORIA = objDB.ExecSqlForDataRow(string.Format("SELECT PersonName FROM LS_EAF.shfw_eaf.dbo.ZZ_Person WHERE UserID={0}", Convert.ToInt64(userID)));
				objDB.BeginTrans();
				while (true)
				{
					cmdSql = string.Format(
						"UPDATE SGD_工单信息 SET 工程师编号=@工程师编号,工程师=@工程师,派单人编号=@派单人编号,派单人=@派单人,派单时间=@派单时间 WHERE 工单号='{0}'", gid.Replace("'", "''"));
					SqlParameter[] odp = new SqlParameter[]
					{
						new SqlParameter("@工程师编号",userID),
						new SqlParameter("@工程师",odrRALVORIA["PersonName"]),
						new SqlParameter("@派单人编号",ea.UserID),
						new SqlParameter("@派单人",ea.UserName),
						new SqlParameter("@派单时间",DateTime.Now)
					};
					b = objDB.ExecSqlCommandForAffectRow(cmdSql, odp) > 0;
					if (!b) { break; }

					string voucher = objDB.GetNewVoucher("PG", "SGD_工单派工", "单号", 4, Util.GetVoucherSuf(ea), null/*取数时不指定公司*/);
					string gdType = objDB.ExecuteScalarForNotNull(string.Format("SELECT 工单类别 FROM SGD_工单信息 WHERE 工单号='{0}'", gid.Replace("'", "''")));
					cmdSql = "INSERT INTO SGD_工单派工(单号,工单类别,工单号,工程师编号,工程师,是否改派,改派原因,是否自动派单,派单人编号,派单人,派单时间,CorpID)VALUES(@单号,@工单类别,@工单号,@工程师编号,@工程师,1,@改派原因,0,@派单人编号,@派单人,@派单时间,@CorpID)";
					odp = new SqlParameter[]
					{
						new SqlParameter("@单号",voucher),
						new SqlParameter("@工单类别",gdType),
						new SqlParameter("@工单号",gid),
						new SqlParameter("@工程师编号",userID),
						new SqlParameter("@工程师",odrRALVORIA["PersonName"]),
						new SqlParameter("@改派原因",cause),
						new SqlParameter("@派单人编号",ea.UserID),
						new SqlParameter("@派单人",ea.UserName),
						new SqlParameter("@派单时间",DateTime.Now),
						new SqlParameter("@CorpID",ea.CorpID)
					};
					b = objDB.ExecSqlCommandForAffectRow(cmdSql, odp) > 0;
					if (!b) break;

					// Part requests still in 配件状态 1 are deleted. Otherwise, any requests above 0
					// get the new engineer as 申请人. At most one of the two branches runs, and each
					// must affect rows or the reassignment rolls back.
					if (objDB.CheckExistRecord("SGD_工单配件申请", string.Format("工单号='{0}' AND 配件状态=1", gid.Replace("'", "''"))))
					{
						cmdSql = string.Format("DELETE FROM SGD_工单配件申请 WHERE 工单号='{0}' AND 配件状态=1", gid.Replace("'", "''"));
						b = objDB.ExecSqlCommandForAffectRow(cmdSql) > 0;
						if (!b) break;
					}
					else if (objDB.CheckExistRecord("SGD_工单配件申请", string.Format("工单号='{0}' AND 配件状态>0", gid.Replace("'", "''"))))
					{
						cmdSql = string.Format("UPDATE SGD_工单配件申请 SET 申请人编号={0},申请人='{1}' WHERE 工单号='{2}' AND 配件状态>0", Convert.ToInt64(userID), odrRALVORIA["PersonName"], gid.Replace("'", "''"));
						b = objDB.ExecSqlCommandForAffectRow(cmdSql) > 0;
						if (!b) break;
					}
					break;
				}
			}
			catch { b = false; }
			// Any exception in the block above sets b to false, so the outcome is a rollback and
			// the retry message.
			if (b) objDB.CommitTrans(); else objDB.RollTrans();
			objDB.Dispose();
			if (b) return ""; else return "派工失败，请重试！";
		}
		#endregion
		#region 01.09 收单管理
		/// <summary>收单注册：备注传入时，保留原来备注信息，追加新备注循序在前,返回空串：提交成功 非空串：错误原因</summary>
		public static string WOPartUsedReg_Submit(string gid)
		{
			// Commits the order's pending part usage (状态 0) in one transaction. Used parts are
			// deducted from the engineer's new-part stock by batch, parts that came from requests
			// are marked used, and then every pending usage row becomes 状态 1.
			bool b = true;
			string cmdSql = "";
			int corpid = EaUser.Instance.CorpID;
			DbOperator objDB = DbBridge.GetDbOperator();
			objDB.BeginTrans();
			try
			{
				while (true)
				{
					//首先更新工程师库存信息
					#region 首先更新工程师库存信息
					DataTable dtPlsPart = objDB.ExecSqlForTable(string.Format("SELECT * FROM SGD_工单配件使用 WHERE 工单号='{0}' AND 状态=0", gid));
					// When no pending usage rows exist, stock is left alone and only the status
					// update below runs.
					if (dtPlsPart.Rows.Count > 0)
					{
						List<string> lt = new List<string>();
						foreach (DataRow odr in dtPlsPart.Rows)
						{
							lt.Add(string.Format(
								"UPDATE SCK_工程师新件库存 SET 库存数量=库存数量-{3} WHERE 工程师编号={0} AND 备件={1} AND 备件批次='{2}'",
								odr["工程师编号"], odr["备件"], odr["备件批次"], odr["数量"]));
							// 配件来源 "1" marks a part that came from a request. The request is
							// matched by order, part and 入库单号 equal to the batch, and only when
							// its 配件状态 is above 4 and 使用情况 is still 0.
							if (odr["配件来源"].ToString() == "1")
							{//配件来源于申请，需要调整配件申请状态
								lt.Add(string.Format(
									"UPDATE SGD_工单配件申请 SET 使用情况=1 WHERE 工单号='{0}' AND 备件={1} AND 入库单号='{2}' AND 配件状态>4 AND 使用情况=0",
									odr["工单号"], odr["备件"], odr["备件批次"]));
							}
						}
						if (lt.Count > 0)
						{
							b = objDB.ExecSqlCommand(string.Join(";", lt.ToArray()));
							if (!b) break;
						}
					}
					#endregion
					cmdSql = string.Format("UPDATE SGD_工单配件使用 SET 状态=1 WHERE 工单号='{0}' AND 状态=0", gid);
					b = objDB.ExecSqlCommand(cmdSql);
					if (!b) break;
					break;
				}
			}
			catch { b = false; }
			if (b) objDB.CommitTrans(); else objDB.RollTrans();
			objDB.Dispose();
			// Returns an empty string on success and a retry message when any step failed or
			// threw.
			if (b) return string.Empty; else return "提交失败，请重试！";
		}
		/// <summary>工单旧件登记-增加</summary>
		public static bool GD_OldPartReg_Add(DbOperator objDB, NameValueCollection nv)
		{
			string cmdSql = "";	//SQL语句
			bool b = true;	//业务处理成功与否标识
			int corpid = EaUser.Instance.CorpID;
			// Links the old-part record (nv ID) to its new-part usage row (新件AI) and stores 是否返厂
			// on that row.
			cmdSql = string.Format("UPDATE SGD_工单配件使用 SET 旧件登记={0},是否返厂={2} WHERE AI={1}", nv["ID"], nv["新件AI"], nv["是否返厂"]);
			b = objDB.ExecSqlCommand(cmdSql);
			if (!b) return false;
			return b;
		}
		/// <summary>工单旧件登记-修改</summary>
		public static bool GD_OldPartReg_Modi(DbOperator objDB, NameValueCollection nv, string keyWhere)
		{
			// Modifying an old-part record needs no extra write; the hook only reports success.
			return true;
		}
		/// <summary>工单配件使用登记-删除</summary>
		public static bool WOPartUsedReg_Del(DbOperator objDB, string keyWhere)
		{
			// Deleting usage rows also deletes the old-part records that point to them: AI in the
			// filter is rewritten to 新件AI, so AI=88 becomes 新件AI=88.
			return objDB.ExecSqlCommand(string.Format("DELETE FROM SGD_维修旧件登记 WHERE {0}", keyWhere.Replace("AI", "新件AI")));
		}
		#endregion
		#region 01.10 工单交单/收单
		/// <summary>网点工程师交单-增加</summary>
		public static bool ServiceNode_RALVORIAHand_Add(DbOperator objDB, NameValueCollection nv)
		{
			bool b = true;
			EaUser ea = EaUser.Instance;
			// Order numbers arrive separated by commas in nv and are removed from it in place.
			string gids = nv["工单号"]; nv.Remove("工单号");
			string[] arr = gids.Split(',');
			List<string> lt = new List<string>();

			// Sums the orders' 交单金额, counting nulls as 0. If the sum is not zero and differs from
			// the submitted 收单金额, nv and the 工单收单 row are both set to the sum; for example, orders
			// of 50 and 70 force 120.
			decimal jdje = Convert.ToDecimal(objDB.ExecuteScalar(string.Format(
				"SELECT SUM(ISNULL(交单金额,0)) FROM SGD_工单信息 WHERE 工单号 IN('{0}')", gids.Replace(",", "','"))) ?? 0);
			if (jdje != new decimal(0) && jdje != Convert.ToDecimal(nv["收单金额"] ?? "0"))
			{
				nv["收单金额"] = jdje.ToString();
				lt.Add(string.Format("UPDATE SGD_工单收单 SET 收单金额={0} WHERE 单号='{1}'", jdje, nv["单号"]));
			}

			// For each order, settlement rows with 结算状态 1 become 0 with 是否结算工资 1, and 3 becomes 2.
			// The order gets the same mapping plus 收单状态 1 and the current user as 交单人, and a 收单明细
			// row with 状态 0 links it to this receipt.
			foreach (string gid in arr)
			{
				lt.Add(string.Format(
					"UPDATE SCW_工单结算表 SET 是否结算工资=CASE WHEN 结算状态=1 THEN 1 ELSE 0 END, 结算状态=CASE WHEN 结算状态=1 THEN 0 WHEN 结算状态=3 THEN 2 ELSE 结算状态 END WHERE 工单号='{0}' AND 结算状态<>0", gid));
				lt.Add(string.Format("INSERT INTO SGD_工单收单明细(收单号,工单号,状态,CorpID)VALUES('{0}','{1}',0,{2})", nv["单号"], gid, ea.CorpID));
				lt.Add(string.Format("UPDATE SGD_工单信息 SET 收单状态=1,交单人='{1}',交单时间=GETDATE(),是否结算工资=CASE WHEN 结算状态=1 THEN 1 ELSE 0 END, 结算状态=CASE WHEN 结算状态=1 THEN 0 WHEN 结算状态=3 THEN 2 ELSE 结算状态 END WHERE 工单号='{0}'", gid, ea.UserName));
			}

			// All statements run as one command, and success means the operator reports more than
			// zero affected rows.
			b = objDB.ExecSqlCommandForAffectRow(string.Join(";", lt.ToArray())) > 0;
			if (!b) return false;

			return b;
		}
		/// <summary>网点工程师交单-增加 </summary>
		public static bool ServiceNode_RALVORIAHand2_Add(DbOperator objDB, NameValueCollection nv)
		{
			// Hands in and receives in one step. Commas and semicolons both separate orders,
			// detail rows start at 状态 1, and orders go straight to 收单状态 2 with the current user as
			// both 交单人 and 收单人. There is no 收单金额 reconciliation.
			bool b = true;
			EaUser ea = EaUser.Instance;
			string gids = nv["工单号"]; nv.Remove("工单号");
			List<string> lt = new List<string>();
			//多个收单情况
			string[] arr = gids.Replace(",", ";").Split(';');
			//锁定/计算工资状态
			foreach (string gid in arr)
			{
				lt.Add(string.Format(
					"UPDATE SCW_工单结算表 SET 是否结算工资=CASE WHEN 结算状态=1 THEN 1 ELSE 0 END,结算状态=CASE WHEN 结算状态=1 THEN 0 WHEN 结算状态=3 THEN 2 ELSE 结算状态 END WHERE 工单号='{0}' AND 结算状态<>0", gid));
				lt.Add(string.Format("INSERT INTO SGD_工单收单明细(收单号,工单号,状态,CorpID)VALUES('{0}','{1}',1,{2})", nv["单号"], gid, ea.CorpID));
				lt.Add(string.Format("UPDATE SGD_工单信息 SET 收单状态=2,收单人='{1}',收单时间=GETDATE(),交单人='{1}',交单时间=GETDATE(),是否结算工资=CASE WHEN 结算状态=1 THEN 1 ELSE 0 END, 结算状态=CASE WHEN 结算状态=1 THEN 0 WHEN 结算状态=3 THEN 2 ELSE 结算状态 END WHERE 工单号='{0}'", gid, ea.UserName));

			}

			b = objDB.ExecSqlCommand(string.Join(";", lt.ToArray()));
			if (!b) return false;

			return b;
		}
		#endregion
		#region 01.11 工单交单汇总/收单汇总
		/// <summary>网点工程师交单汇总-增加</summary>
		public static string ServiceNode_HandCollect_Submit(string gids, string remark)
		{
			// Creates one 工单交单 batch for the semicolon-separated orders and writes its voucher
			// into their 工单收单明细 rows as 交单号. 工单数 is the number of split entries, so A;B; counts 3.
			string s = "";
			bool b = true;
			string cmdSql = "";
			EaUser ea = EaUser.Instance;
			DbOperator objDB = DbBridge.GetDbOperator();
			try
			{
				objDB.BeginTrans();
				// The loop condition starts true and every path breaks, so the body runs once.
				while (b)
				{
					string vno = objDB.GetNewVoucher("GDJD", "SGD_工单交单", "单号", 3, Util.GetVoucherSuf(ea), null/*取数时不指定公司*/);
					cmdSql = "INSERT INTO SGD_工单交单(单号,交单人编号,交单人,工单数,备注,CorpID)VALUES(@单号,@交单人编号,@交单人,@工单数,@备注,@CorpID)";
					SqlParameter[] odp = new SqlParameter[]
					{
						new SqlParameter("@单号",vno),
						new SqlParameter("@交单人编号",ea.UserID),
						new SqlParameter("@交单人",ea.UserName),
						new SqlParameter("@工单数",gids.Split(';').Length),
						new SqlParameter("@备注",remark),
						new SqlParameter("@CorpID",ea.CorpID)
					};
					b = objDB.ExecSqlCommandForAffectRow(cmdSql, odp) > 0;
					if (!b)
					{
						break;
					}
					cmdSql = string.Format("UPDATE SGD_工单收单明细 SET 交单号='{1}' WHERE 工单号 IN({0})", string.Format("'{0}'", gids.Replace("'", "''").Replace(";", "','")), vno);
					// At least one detail row must be updated; orders without a 收单明细 row from a
					// prior hand-in leave the count at zero and the batch rolls back.
					b = objDB.ExecSqlCommandForAffectRow(cmdSql) > 0;
					if (!b)
					{
						break;
					}
					break;
				}
				if (b) objDB.CommitTrans(); else objDB.RollTrans();
			}
			catch
			{
				objDB.RollTrans();
				b = false;
			}
			finally { objDB.Dispose(); }
			// Returns an empty string on success and 提交失败 after any rollback.
			if (!b) s = "提交失败";
			return s;
		}
		/// <summary>呼休中心收单汇总操作</summary>
		public static bool ServiceNode_HandGet_Submit(string vno)
		{
			// Receives a hand-in batch in one transaction. It stamps the receiver and time on
			// 工单交单, sets the batch's detail rows to 状态 1, and sets their orders to 收单状态 2 with the
			// current user as 收单人.
			bool b = true;
			string cmdSql = "";
			EaUser ea = EaUser.Instance;
			DbOperator objDB = DbBridge.GetDbOperator();
			try
			{
				objDB.BeginTrans();
				while (b)
				{
					cmdSql = "UPDATE SGD_工单交单 SET 收单人编号=@收单人编号,收单人=@收单人,收单时间=@收单时间 WHERE 单号=@单号";
					SqlParameter[] odp = new SqlParameter[]
					{
						new SqlParameter("@单号",vno),
						new SqlParameter("@收单人编号",ea.UserID),
						new SqlParameter("@收单人",ea.UserName),
						new SqlParameter("@收单时间",DateTime.Now)
					};
					b = objDB.ExecSqlCommand(cmdSql, odp);
					if (!b)
					{
						break;
					}
					//锁定收单状态-工单状态
					cmdSql = string.Format("UPDATE SGD_工单收单明细 SET 状态=1 WHERE 交单号='{0}'", vno);
					cmdSql += string.Format(";UPDATE SGD_工单信息 SET 收单状态=2,收单人='{1}',收单时间=GETDATE() WHERE 工单号 IN(SELECT 工单号 FROM SGD_工单收单明细 WHERE 交单号='{0}')", vno, ea.UserName);
					b = objDB.ExecSqlCommand(cmdSql);
					if (!b)
					{
						break;
					}
					break;
				}
				if (b) objDB.CommitTrans(); else objDB.RollTrans();
			}
			catch
			{
				objDB.RollTrans();
				b = false;
			}
			finally
			{
				objDB.Dispose();
			}
			return b;
		}
		#endregion
		#region 01.12 用户取机
		/// <summary>取机-增加</summary>
		public static bool UserTakeMachine_Add(DbOperator objDB, NameValueCollection nv)
		{
			// When 结单金额 and 实收金额 differ as text, 审核状态 is forced to "0" in nv in place. Because the
			// comparison is on text, "100" and "100.00" count as different.
			if (nv["结单金额"] != nv["实收金额"]) nv["审核状态"] = "0";	//实收金额与结单金额不一致时，需审核
			// The order is marked 取机状态 1 whatever the amounts.
			if (!objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单信息 SET 取机状态=1 WHERE 工单号='{0}'",
				nv["工单号"]))) return false;
			return true;
		}
		/// <summary>取机审核、反审核</summary>
		public static bool UserTakeMachine_Audit(DbOperator objDB, NameValueCollection nv, string keyWhere)
		{
			// Audit and reverse audit both copy the pickup record's 实收金额 onto the order's 收费金额, so
			// the latest call decides the order's amount.
			DataRow odr = objDB.ExecSqlForDataRow(string.Format("SELECT 工单号,实收金额 FROM SGD_工单取机 WHERE {0}", keyWhere));
			if (!objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单信息 SET 收费金额={0} WHERE 工单号='{1}'",
				odr["实收金额"], odr["工单号"]))) return false;
			return true;
		}
		#endregion
		#region 01.13 正负激励
		/// <summary>正负激励-增加</summary>
		public static bool ZFInCentive_Add(DbOperator objDB, NameValueCollection nv)
		{
			// The tip body is the reason text, looked up by the submitted ID in SBI_激励原因 on the
			// common connection.
			int corpid = EaUser.Instance.CorpID;
			BizPerson bp = CorpCache.Get(corpid).GetBizPerson("ZFIncentiveAudit");
			if (bp.BEnabled && bp.BTip && !(string.IsNullOrEmpty(bp.PersonsID) && string.IsNullOrEmpty(bp.RolesID)))
			{
				int tipId = MsgTip.InsertTip_Some(MsgTip.TipType.消息, corpid, bp.PersonsID, null, bp.RolesID,
					"正负激励审核", StaticSqlDbOperator.ExecuteScalarForNotNull(Common.EACommonConnStr,
					string.Format("SELECT 激励原因 FROM SBI_激励原因 WHERE ID={0}", nv["激励原因"])), "<BIZ>/hdgrid/hdgrid.aspx?fc=GD_ZFIncentiveAudit");
				if (tipId > 0)
					if (objDB.ExecSqlCommand(string.Format("UPDATE SGD_正负激励 SET TipID={0} WHERE ID={1}", tipId, nv["ID"])))
						return true;
				return false;
			}
			return true;
		}
		/// <summary>正负激励审核</summary>
		public static bool ZFInCentive_Audit(DbOperator objDB, NameValueCollection nv, string keyWhere)
		{
			// Disables the pending tip. Then, for 处理状态 "1" or "3", it sends a tip addressed only
			// to the incentive's target person, linking to the appeal grid, with a body of the
			// form reason(amount).
			bool b = true;
			//处理完毕该单据的消息（删除置为无效）
			string tipId = objDB.ExecuteScalarForNotNull("SELECT TipID FROM SGD_正负激励 WHERE " + keyWhere);
			if (!string.IsNullOrEmpty(tipId))
			{
				b = objDB.ExecSqlCommand("UPDATE CO_MsgTip SET Enabled=0 WHERE ID=" + tipId);
				if (!b) return false;
			}
			if (nv["处理状态"] == "1" || nv["处理状态"] == "3")	//审核后允许申诉时，发送消息
			{
				EaUser ea = EaUser.Instance;
				DataRow odr = objDB.ExecSqlForDataRow(string.Format("SELECT ID,激励对象编号,激励对象,激励原因,激励金额 FROM SGD_正负激励 WHERE {0}", keyWhere));
				int tipId2 = MsgTip.InsertTip_Some(MsgTip.TipType.消息, ea.CorpID, odr["激励对象编号"].ToString(), null, null,
					"负激励申诉", string.Format("{0}({1})",
					StaticSqlDbOperator.ExecuteScalarForNotNull(Common.EACommonConnStr, string.Format("SELECT 激励原因 FROM SBI_激励原因 WHERE ID={0}", odr["激励原因"])),
					odr["激励金额"]), "<BIZ>/hdgrid/hdgrid.aspx?fc=RALVORIA_ZFIncentiveAppeal");
				// If the new tip or the TipID update fails, the method still returns true, unlike
				// the Add handlers.
				if (tipId2 > 0)
					if (objDB.ExecSqlCommand(string.Format("UPDATE SGD_正负激励 SET TipID={0} WHERE ID={1}", tipId2, odr["ID"])))
						return true;
			}
			return true;
		}
		/// <summary>正负激励申诉</summary>
		public static bool ZFInCentive_Appeal(DbOperator objDB, NameValueCollection nv, string keyWhere)
		{
			// An appeal sends the record back to the ZFIncentiveAudit people with the current
			// user's name in the title, and its TipID is replaced with the new tip.
			EaUser ea = EaUser.Instance;
			BizPerson bp = CorpCache.Get(ea.CorpID).GetBizPerson("ZFIncentiveAudit");
			if (bp.BEnabled && bp.BTip && !(string.IsNullOrEmpty(bp.PersonsID) && string.IsNullOrEmpty(bp.RolesID)))
			{
				DataRow odr = objDB.ExecSqlForDataRow(string.Format("SELECT ID,激励原因 FROM SGD_正负激励 WHERE {0}", keyWhere));
				int tipId = MsgTip.InsertTip_Some(MsgTip.TipType.消息, ea.CorpID, bp.PersonsID, null, bp.RolesID,
					string.Format("工程师【{0}】负激励申诉再审核", ea.UserName), StaticSqlDbOperator.ExecuteScalarForNotNull(Common.EACommonConnStr,
					string.Format("SELECT 激励原因 FROM SBI_激励原因 WHERE ID={0}", odr["激励原因"])), "<BIZ>/hdgrid/hdgrid.aspx?fc=GD_ZFIncentiveAppealAudit");
				if (tipId > 0)
					if (objDB.ExecSqlCommand(string.Format("UPDATE SGD_正负激励 SET TipID={0} WHERE ID={1}", tipId, odr["ID"])))
						return true;
				return false;
			}
			return true;
		}
		#endregion
		#region 01.14 工单信息修改
		/// <summary>工单修改-增加 </summary>
		public static bool WOInfoModify_Add(DbOperator objDB, NameValueCollection nv, int id)
		{
			// id is the AI of the new modification row. The tip body is the display name of the
			// chosen 修改原因 from HDGrid_dll.Util.GetFieldTypeName. A failed tip still returns true.
			int corpid = EaUser.Instance.CorpID;
			BizPerson bp = CorpCache.Get(corpid).GetBizPerson("WOInfoModifyAudit");
			if (bp.BEnabled && bp.BTip && !(string.IsNullOrEmpty(bp.PersonsID) && string.IsNullOrEmpty(bp.RolesID)))
			{
				int tipId = MsgTip.InsertTip_Some(MsgTip.TipType.消息, corpid, bp.PersonsID, null, bp.RolesID,
					"工单信息修改审核", HDGrid_dll.Util.GetFieldTypeName("SGD_工单信息修改", "修改原因", nv["修改原因"]), "<BIZ>/hdgrid/hdgrid.aspx?fc=GD_WOInfoModifyAudit");
				if (tipId > 0)
					if (objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单信息修改 SET TipID={0} WHERE AI={1}", tipId, id)))
						return true;
			}
			return true;
		}
		/// <summary>工单信息修改审核</summary>
		public static bool WOInfoModify_Audit(DbOperator objDB, NameValueCollection nv, string keyWhere)
		{
			// Auditing a modification here only disables its pending tip.
			bool b = true;
			//处理完毕该单据的消息（删除置为无效）
			string tipId = objDB.ExecuteScalarForNotNull("SELECT TipID FROM SGD_工单信息修改 WHERE " + keyWhere);
			if (!string.IsNullOrEmpty(tipId))
			{
				b = objDB.ExecSqlCommand("UPDATE CO_MsgTip SET Enabled=0 WHERE ID=" + tipId);
				if (!b) return false;
			}
			return true;
		}
		#endregion
		#region 01.15 保外结算/结算
		/// <summary>保外结算审核</summary>
		public static bool WOBaoWaiSettle_Audit(string gdh, long yesno)
		{
			// A yesno of 1 moves the order to 工单状态 10; any other value sends it back to 5. The
			// order's tip is then disabled. The method uses its own operator and no transaction.
			gdh = (gdh ?? "").Replace("'", "''");
			bool b = true;
			EaUser ea = EaUser.Instance;
			DbOperator objDB = DbBridge.GetDbOperator();
			if (yesno == 1L) b = objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单信息 SET 工单状态=10 WHERE 工单号='{0}'", gdh));
			else b = objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单信息 SET 工单状态=5 WHERE 工单号='{0}'", gdh));
			if (!b) return false;

			string tipId = objDB.ExecuteScalarForNotNull(string.Format("SELECT TipID FROM SGD_工单信息 WHERE 工单号='{0}'", gdh));
			if (!string.IsNullOrEmpty(tipId))
			{
				b = objDB.ExecSqlCommand("UPDATE CO_MsgTip SET Enabled=0 WHERE ID=" + tipId);
				if (!b) return false;
			}
			objDB.Dispose();

			return true;
		}
		#endregion
		#region 01.16 自检单
		/// <summary> 获取服务单数据 </summary>
		public static System.Data.DataTable GetRALVORIAServcieNoteDT(object sqlWhere, object orderBy, object pageSize, object pageIndex)
		{
			DbOperator objDB = DbBridge.GetDbOperator();
			int totalRecord = 0;
			EaUser ea = EaUser.Instance;
			// sqlWhere carries the engineer's ID, which is quote-escaped and compared as text.
			string gcsid = sqlWhere.ToString().Replace("'", "''");
			DataTable odt1 = new DataTable();
			odt1.Columns.Add("服务单", typeof(int));
			odt1.Columns.Add("单号", typeof(string));
			// Only the two latest issues by 出库时间 are used. With two, they are swapped so that the
			// older issue's numbers come first in the output.
			DataTable odt = objDB.ExecSqlForTable(string.Format(
				"SELECT TOP 2 服务单,数量,起始编号,结尾编号,已使用 FROM SBJ_服务单领用 WHERE 工程师编号='{0}' ORDER BY 出库时间 DESC", gcsid));
			int ng = odt.Rows.Count;
			DataRow[] rows = new DataRow[ng];
			if (ng == 2) { rows[0] = odt.Rows[1]; rows[1] = odt.Rows[0]; }
			else if (ng == 1) rows[0] = odt.Rows[0];
			//单个工程师只保留两个领用中的服务单自检单给呼叫中心使用
			foreach (DataRow odr in rows)
			{
				// A start number with a leading zero makes every generated number zero-padded to
				// the start's length; for example, start 0098 gives 0099, 0100 and so on.
				int numLen = odr["起始编号"].ToString().Length;
				bool findZero = odr["起始编号"].ToString().StartsWith("0");
				// 已使用 holds a comma-separated list of used numbers; a leading comma is stripped
				// before splitting.
				string usedNums = odr["已使用"].ToString(); if (usedNums.StartsWith(",")) usedNums = usedNums.Substring(1);
				string[] useds = usedNums.Split(',');
				// An issue whose 数量 is not greater than the number of used entries is treated as
				// used up and skipped.
				if (Convert.ToInt32(odr["数量"]) <= useds.Length) continue;
				long from = Convert.ToInt64(odr["起始编号"]), to = Convert.ToInt64(odr["结尾编号"]);
				// Each number from 起始编号 to 结尾编号 that is not in the used list becomes an output row
				// with its 服务单.
				for (long l = from; l <= to; l++)
				{
					if (!QUALARA.Components.Util.Contains(useds, findZero ? CommonAPI.FillZeroToString(l, numLen) : l.ToString()))
					{
						DataRow newRow = odt1.NewRow();
						newRow["服务单"] = Convert.ToInt32(odr["服务单"]);
						newRow["单号"] = findZero ? CommonAPI.FillZeroToString(l, numLen) : l.ToString();
						odt1.Rows.Add(newRow);
					}
				}
			}
			odt1.AcceptChanges();
			totalRecord = odt1.Rows.Count;
			// The total goes into the name of an extra column, as in GetServcieTownDT.
			odt1.Columns.Add(new DataColumn(totalRecord.ToString(), System.Type.GetType("System.String")));
			objDB.Dispose();
			return odt1;
		}
		#endregion
		#region 01.17 取消工单修改配件信息
		/// <summary>取消工单修改配件信息</summary>
		public static bool WOModi_DeletePartUse(DbOperator objDB, string keyWhere)
		{
			//取消后是否考虑旧件，还是认为旧件还是有效（只要准备修改的配件申请还没有下发）
			//目前考虑旧件为无效，相应的旧件登记信息需要删除，而返厂需要收回来
			DataRow odr = objDB.ExecSqlForDataRow(string.Format("SELECT * FROM SGD_工单配件使用 WHERE {0}", keyWhere));
			// A usage row that is missing or still 状态 0 needs no undo, and the method returns
			// true.
			if (odr == null || odr["状态"].ToString() == "0") return true;
			bool b = true;
			try
			{
				// For 配件来源 "3", the row's 数量 is subtracted from SBI_自购件's 已使用数量, keyed by the
				// row's 备件 value.
				if (odr["配件来源"].ToString() == "3")
				{
					#region 1 自购件还原购入此备件的数量
					b = objDB.ExecSqlCommand(string.Format("UPDATE SBI_自购件 SET 已使用数量=已使用数量-{0} WHERE ID={1}", odr["数量"], odr["备件"]));
					#endregion
				}
				else
				{
					#region 2 否则---->检验旧件：返厂旧件（需要收回）相应配件申请还原；外观旧件（需要从旧件库格扣回）
					// Otherwise the engineer's new-part stock for that batch is restored. A part
					// that came from a request goes back to 使用情况 0, the reverse of
					// WOPartUsedReg_Submit.
					List<string> lt = new List<string>();
					DataRow odr_OldPart = null;
					lt.Add(string.Format(
						"UPDATE SCK_工程师新件库存 SET 库存数量=库存数量+{3} WHERE 工程师编号={0} AND 备件={1} AND 备件批次='{2}'",
						odr["工程师编号"], odr["备件"], odr["备件批次"], odr["数量"]));
					if (odr["配件来源"].ToString() == "1")
					{//配件来源于申请，需要调整配件申请状态
						lt.Add(string.Format(
							"UPDATE SGD_工单配件申请 SET 使用情况=0 WHERE 工单号='{0}' AND 备件={1} AND 入库单号='{2}' AND 配件状态>4 AND 使用情况=1",
							odr["工单号"], odr["备件"], odr["备件批次"]));
					}
					// A linked old-part record is deleted. When its 旧件去向 is "3", the order's 旧件返还
					// is first reset to 0 and the engineer's old-part stock row for that order is
					// removed.
					if (!string.IsNullOrEmpty(odr["旧件登记"].ToString()))
					{
						odr_OldPart = objDB.ExecSqlForDataRow(string.Format("SELECT * FROM SGD_维修旧件登记 WHERE ID={0}", odr["旧件登记"]));
						if (odr_OldPart["旧件去向"].ToString() == "3")
						{
							lt.Add(string.Format("UPDATE SGD_工单信息 SET 旧件返还=0 WHERE 工单号='{0}';", odr_OldPart["工单号"]));
							lt.Add(string.Format(
								"DELETE FROM SCK_工程师旧件库存 WHERE 工程师编号={0} AND 旧件={1} AND 工单号='{2}'",
								odr_OldPart["工程师编号"], odr_OldPart["旧件"], odr_OldPart["工单号"]));
						}
						lt.Add(string.Format("DELETE FROM SGD_维修旧件登记 WHERE ID={0}", odr["旧件登记"]));
					}
					#endregion
					#region 3 执行
					// All collected statements run as one batch on the caller's operator, and any
					// exception above turns into a false result.
					b = objDB.ExecSqlCommand(string.Join(";", lt.ToArray()));
					#endregion
				}
			}
			catch { b = false; }
			return b;
		}
		#endregion
		#endregion
	}
}
