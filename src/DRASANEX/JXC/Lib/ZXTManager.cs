/*
 * Settles sales detail lines into per-salesperson settlement records, then builds monthly income
 * statistics over a salesperson tree linked through ZZ_Person.PUserID. SettlePreMonthAll and
 * SettleSelectedSale group unsettled details (结算状态=0) by salesperson. They write or extend
 * ZXT_业务员业绩结算 rows and stamp the details with 结算单号 and 结算状态=2. CalculateAllSalesmenIncome and
 * CalculateOneSalesmanIncome read those settlement rows and write ZXT_业务员收入统计 through
 * CalculateOneSalesmanTurnover; only after that does _calculateOneSalesmanIncome apply the tiered
 * rules from ZXT_导师奖金分配规则. Config ZXT_NonGoodsSale selects the ZXT_产品销售单 table family or the
 * JXCX_销售订单/JXCI_商品信息 family, and ZXT_TiChenPriceType selects the summed money expression through
 * GetMoneyField.
 */
namespace DRASANEX.JXC.Lib {
  	using System;
  	using System.Collections.Generic;
  	using System.Data;
	using System.Data.SqlClient;
  
  	using QUALARA.Components.Database;
  	using QUALARA.Components.Utility;

    using DorraTor.EaLogin;

    using DorraTor.FrameWork.Utility;
  
  	/// <summary>
  	/// 进销存业务管理操作类
  	/// </summary>
  	public class ZXTManager {
  
  		/// <summary>
  		/// 删除销售订单
  		/// </summary>
  		public static bool SaleOrder_Del(DbOperator objDB, string keyWhere) {
  			// Returns the result of the single DELETE on the detail table; keyWhere is spliced in
  			// verbatim as the whole WHERE condition, so the caller must pass a complete, valid
  			// predicate.
  			bool bln = true;
  			
  			//删除销售订单明细
  			bln = objDB.ExecSqlCommand(string.Format("DELETE FROM ZXT_产品销售单明细 WHERE {0}",keyWhere));
  			if(!bln) return false;
  			
  			return bln;
  		}
		/// <summary>
  		/// 结算上个月的产品销售单提成收入
  		/// </summary>
  		/// <returns></returns>
  		public static string SettlePreMonthAll() {
  			string retMsg = "";
  			bool bln = true;
  			string strSql = "";
  			DateTime dtSelected = System.DateTime.Now;
  			// dtSelected is one month before now; the cut-off below is the last day of that month
  			// at 23:59:59, so a run in March settles every unsettled line dated up to the end of
  			// February.
  			dtSelected = System.DateTime.Now.AddMonths(-1);
			EaUser eauser = EaUser.Instance;

			// Only an exact config value of "1" selects the ZXT_产品销售单 tables; any other value,
			// including an empty one, uses the JXCX_销售订单 tables.
			bool bNonGoodsSale = CorpCache.Get(eauser.CorpID).GetConfig("ZXT_NonGoodsSale") == "1";
			
  			DbOperator objDB = DbBridge.GetDbOperator();
   			try {
				// The transaction starts before the single-pass loop, and every path below ends in
				// either CommitTrans or RollTrans on this same DbOperator.
				objDB.BeginTrans();
				// bln starts true and every path ends in break, so the body runs at most once;
				// break is used to jump straight to the commit or rollback decision.
				while(bln) {	// 此循环只执行一次,跳出用break
  					// moneyField is an SQL expression placed inside SUM(); for example, price type
  					// "2" makes the query sum 数量*(单价-进货价) per detail line.
  					string moneyField =GetMoneyField( CorpCache.Get(eauser.CorpID).GetConfig("ZXT_TiChenPriceType"));
					// Groups unsettled details before the cut-off by salesperson; 团队结算金额 weights
					// each line by the product's 团队结算 factor, so a line worth 100 with factor 0.5
					// adds 100 to 结算金额 and 50 to 团队结算金额. The else branch aliases the 经手人 columns
					// to 业务员 names, so the loop reads both shapes the same way.
					if (bNonGoodsSale) strSql = string.Format(
  							"SELECT T1.业务员编号,T1.业务员,SUM({2}) AS 结算金额, SUM(({2})*T2.团队结算) AS 团队结算金额 " +
							"FROM ZXT_产品销售单明细 T INNER JOIN ZXT_产品销售单 T1 " +
  							"ON T.CorpID={0} AND T.结算状态=0 AND T.单号=T1.单号 AND T1.业务员编号 IS NOT NULL AND T1.销售日期<'{1}' " +
							"INNER JOIN ZXT_产品信息 T2 ON T.商品编号=T2.ID " +
  							"GROUP BY T1.业务员编号,T1.业务员",
							eauser.CorpID,dtSelected.ToString("yyyy-MM")+"-"+CommonAPI.GetLastDayOfMonth(dtSelected)+" 23:59:59",moneyField);
					else strSql = string.Format(
  							"SELECT T1.经手人编号 AS 业务员编号,T1.经手人 AS 业务员,SUM({2}) AS 结算金额, SUM(({2})*T2.团队结算) AS 团队结算金额 " +
							"FROM JXCX_销售订单明细 T INNER JOIN JXCX_销售订单 T1 " +
  							"ON T.CorpID={0} AND T.结算状态=0 AND T.单号=T1.单号 AND T1.经手人编号 IS NOT NULL AND T1.单据日期<'{1}' " +
							"INNER JOIN JXCI_商品信息 T2 ON T.商品编号=T2.ID " +
  							"GROUP BY T1.经手人编号,T1.经手人",
							eauser.CorpID,dtSelected.ToString("yyyy-MM")+"-"+CommonAPI.GetLastDayOfMonth(dtSelected)+" 23:59:59",moneyField);
  					DataTable dtSale = objDB.ExecSqlForTable(strSql);
  					string settleCode = null;
   					List<string> listSql = new List<string>();
   					// The INSERT text is built once and reused for every grouped row; only the
   					// parameter values change.
   					strSql = string.Format("INSERT INTO ZXT_业务员业绩结算(ID,年度,月份,结算金额,团队结算金额,业务员编号,业务员,结算人编号,结算人,结算时间,CorpID)" +
   							"VALUES(@ID,@年度,@月份,@结算金额,@团队结算金额,@业务员编号,@业务员,@结算人编号,@结算人,@结算时间,@CorpID)");
   					foreach(DataRow dr in dtSale.Rows) {
						// A fresh ID is taken per salesperson, so each one gets a new settlement
						// record; 年度 and 月份 come from dtSelected, not from the detail dates.
						settleCode = objDB.GetNewID(eauser.CorpID.ToString(), "ZXT_业务员业绩结算","ID",9,"CorpID="+eauser.CorpID);
   						SqlParameter[] objParam = new SqlParameter[]{
 							new SqlParameter("@ID",settleCode),
 							new SqlParameter("@年度",dtSelected.Year),
 							new SqlParameter("@月份",dtSelected.Month),
  							new SqlParameter("@结算金额",dr["结算金额"]),
   							new SqlParameter("@团队结算金额",dr["团队结算金额"]),
   							new SqlParameter("@业务员编号",dr["业务员编号"]),
   							new SqlParameter("@业务员",dr["业务员"]),
   							new SqlParameter("@结算人编号",eauser.UserID),
   							new SqlParameter("@结算人",eauser.UserName),
   							new SqlParameter("@结算时间",DateTime.Now),
 							new SqlParameter("@CorpID",eauser.CorpID)
  						};
   						// An insert counts as success only if it affects at least one row; on
   						// failure the foreach breaks, and the check after the loop leaves the
   						// while so everything rolls back.
   						bln = objDB.ExecSqlCommandForAffectRow(strSql,objParam)>0;
   						if(!bln) break;
   						
   						// Repeats the SELECT's filter for just this salesperson and stamps the new
   						// settlement ID with 结算状态=2, so a later run will not pick these lines up
   						// again. The updates are queued rather than run, so they only execute
   						// after every insert has succeeded.
   						if (bNonGoodsSale) listSql.Add(string.Format("UPDATE ZXT_产品销售单明细 SET 结算单号={0},结算状态=2 WHERE AI IN(SELECT AI FROM ZXT_产品销售单明细 T INNER JOIN ZXT_产品销售单 T1 " +
							"ON T.CorpID={1} AND T.结算状态=0 AND T.单号=T1.单号 AND T1.业务员编号='{2}' AND T1.销售日期<'{3}')",
   							settleCode,eauser.CorpID,dr["业务员编号"],dtSelected.ToString("yyyy-MM")+"-"+CommonAPI.GetLastDayOfMonth(dtSelected)+" 23:59:59"));
						else listSql.Add(string.Format("UPDATE JXCX_销售订单明细 SET 结算单号={0},结算状态=2 WHERE AI IN(SELECT AI FROM JXCX_销售订单明细 T INNER JOIN JXCX_销售订单 T1 " +
							"ON T.CorpID={1} AND T.结算状态=0 AND T.单号=T1.单号 AND T1.经手人编号='{2}' AND T1.单据日期<'{3}')",
   							settleCode,eauser.CorpID,dr["业务员编号"],dtSelected.ToString("yyyy-MM")+"-"+CommonAPI.GetLastDayOfMonth(dtSelected)+" 23:59:59"));
   					}
   					if(!bln) break;
   					
   					if(listSql.Count>0) {
   						// The queued updates run as one ';'-joined batch; when the query returned
   						// no rows the list is empty and the call is skipped.
   						bln = objDB.ExecSqlCommand(string.Join(";",listSql.ToArray()));
   						if(!bln) break;
   					}
  					break;
   				}
  			} catch(Exception ex) {
  				retMsg = ex.ToString();
  				bln = false;
  			}
  			if(bln) objDB.CommitTrans();
  			else {
   				// With no exception text, the DbOperator's last error message is used as the
   				// reason before rolling back.
   				if(string.IsNullOrEmpty(retMsg)) retMsg = objDB.GetLastErrorMsg();
   				objDB.RollTrans();
   			}
  			objDB.Dispose();
  			// An empty string signals success; on failure the caller gets the exception text, the
  			// database error, or the generic "提交失败！" in that order of preference.
  			if(bln) return string.Empty;
  			else {
  				if(string.IsNullOrEmpty(retMsg)) retMsg = "提交失败！";
  				return retMsg;
  			}
  		}

  		/// <summary>
  		/// 结算选中的产品销售单提成收入
  		/// </summary>
  		public static string SettleSelectedSale(String keysWhere, Object month) {
  			string retMsg = "";
  			bool bln = true;
  			string strSql = "";
  			DateTime dtSelected = System.DateTime.Now;
			// month is an offset from the current month (0 for this month, -1 for last month) and
			// fixes the 年度/月份 the amounts are booked to. The conversion runs before the try, so a
			// non-numeric value throws to the caller.
			dtSelected = System.DateTime.Now.AddMonths(Convert.ToInt32(month));
			EaUser eauser = EaUser.Instance;

			bool bNonGoodsSale = CorpCache.Get(eauser.CorpID).GetConfig("ZXT_NonGoodsSale") == "1";
			
   			DbOperator objDB = DbBridge.GetDbOperator();
   			try {
				objDB.BeginTrans();
				while(bln) {	// 此循环只执行一次,跳出用break
					String moneyField =GetMoneyField( CorpCache.Get(eauser.CorpID).GetConfig("ZXT_TiChenPriceType"));
					// keysWhere goes into the join's ON clause to pick which details to settle;
					// there is no date cut-off here, but only lines still at 结算状态=0 are included.
					if (bNonGoodsSale) strSql = string.Format(
  							"SELECT T1.业务员编号,T1.业务员,SUM({1}) AS 结算金额, SUM(({1})*T2.团队结算) AS 团队结算金额 " +
							"FROM ZXT_产品销售单明细 T INNER JOIN ZXT_产品销售单 T1 " +
  							"ON {0} AND T.结算状态=0 AND T.单号=T1.单号 " +
							"INNER JOIN ZXT_产品信息 T2 ON T.商品编号=T2.ID " +
  							"GROUP BY T1.业务员编号,T1.业务员",
							keysWhere,moneyField);
					else strSql = string.Format(
  							"SELECT T1.经手人编号 AS 业务员编号,T1.经手人 AS 业务员,SUM({1}) AS 结算金额, SUM(({1})*T2.团队结算) AS 团队结算金额 " +
							"FROM JXCX_销售订单明细 T INNER JOIN JXCX_销售订单 T1 " +
  							"ON {0} AND T.结算状态=0 AND T.单号=T1.单号 " +
							"INNER JOIN JXCI_商品信息 T2 ON T.商品编号=T2.ID " +
  							"GROUP BY T1.经手人编号,T1.经手人",
							keysWhere,moneyField);
  					DataTable dtSale = objDB.ExecSqlForTable(strSql);
  					string settleCode = null;
   					List<string> listSql = new List<string>();
   					foreach(DataRow dr in dtSale.Rows) {
  						// Looks for an existing settlement record for this salesperson in the
  						// target year and month, so repeated selective settlements land on one
  						// record per month.
  						settleCode = objDB.ExecuteScalarForNotNull(string.Format("SELECT ID FROM ZXT_业务员业绩结算 WHERE 业务员编号={0} AND 年度={1} AND 月份={2}",dr["业务员编号"],dtSelected.Year,dtSelected.Month));
  						if(!string.IsNullOrEmpty(settleCode)) {
  							// Adds to the stored totals instead of overwriting them; an existing
  							// 结算金额 of 300 plus a newly selected 200 becomes 500.
  							strSql = string.Format("UPDATE ZXT_业务员业绩结算 SET 结算金额=结算金额+@结算金额,团队结算金额=团队结算金额+@团队结算金额,结算时间=@结算时间 WHERE ID={0}",settleCode);
  							SqlParameter[] objParam = new SqlParameter[]{
   								new SqlParameter("@结算金额",dr["结算金额"]),
   								new SqlParameter("@团队结算金额",dr["团队结算金额"]),
   								new SqlParameter("@结算时间",DateTime.Now)
   							};
   							bln = objDB.ExecSqlCommandForAffectRow(strSql,objParam)>0;
   							if(!bln) break;
  						} else {
  							strSql = string.Format("INSERT INTO ZXT_业务员业绩结算(ID,年度,月份,结算金额,团队结算金额,业务员编号,业务员,结算人编号,结算人,结算时间,CorpID)" +
  									"VALUES(@ID,@年度,@月份,@结算金额,@团队结算金额,@业务员编号,@业务员,@结算人编号,@结算人,@结算时间,@CorpID)");
  							// When no record exists, a new one is created exactly as in
  							// SettlePreMonthAll.
  							settleCode = objDB.GetNewID(eauser.CorpID.ToString(), "ZXT_业务员业绩结算","ID",9,"CorpID="+eauser.CorpID);
  							SqlParameter[] objParam = new SqlParameter[]{
 								new SqlParameter("@ID",settleCode),
 								new SqlParameter("@年度",dtSelected.Year),
 								new SqlParameter("@月份",dtSelected.Month),
   								new SqlParameter("@结算金额",dr["结算金额"]),
   								new SqlParameter("@团队结算金额",dr["团队结算金额"]),
   								new SqlParameter("@业务员编号",dr["业务员编号"]),
   								new SqlParameter("@业务员",dr["业务员"]),
   								new SqlParameter("@结算人编号",eauser.UserID),
   								new SqlParameter("@结算人",eauser.UserName),
   								new SqlParameter("@结算时间",DateTime.Now),
 								new SqlParameter("@CorpID",eauser.CorpID)
   							};
   							bln = objDB.ExecSqlCommandForAffectRow(strSql,objParam)>0;
   							if(!bln) break;
  						}
  						// settleCode is either the reused or the new ID; only the details matching
  						// keysWhere that belong to this salesperson's orders are stamped.
  						if (bNonGoodsSale) listSql.Add(string.Format("UPDATE ZXT_产品销售单明细 SET 结算单号={0},结算状态=2 WHERE {1} AND 单号 IN(SELECT 单号 FROM ZXT_产品销售单 WHERE 业务员编号='{2}')",settleCode,keysWhere,dr["业务员编号"]));
						else listSql.Add(string.Format("UPDATE JXCX_销售订单明细 SET 结算单号={0},结算状态=2 WHERE {1} AND 单号 IN(SELECT 单号 FROM JXCX_销售订单 WHERE 经手人编号='{2}')",settleCode,keysWhere,dr["业务员编号"]));
   					}
   					if(!bln) break;
   					
   					if(listSql.Count>0) {
   						bln = objDB.ExecSqlCommand(string.Join(";",listSql.ToArray()));
   						if(!bln) break;
   					}
  					break;
   				}
  			} catch(Exception ex) {
  				retMsg = ex.ToString();
  				bln = false;
  			}
  			if(bln) objDB.CommitTrans();
  			else {
   				if(string.IsNullOrEmpty(retMsg)) retMsg = objDB.GetLastErrorMsg();
   				objDB.RollTrans();
   			}
  			objDB.Dispose();
  			if(bln) return string.Empty;
  			else {
  				if(string.IsNullOrEmpty(retMsg)) retMsg = "提交失败！";
  				return retMsg;
  			}
  		}

  		/// <summary>
  		/// 取消结算选中的产品销售单提成收入
  		/// </summary>
  		/// <param name="ais">明细AI列表,如:2,3</param>
  		public static string UnSettleSelectedSale(string ais) {
  			bool bln = true;
  			string strSql = "";
			EaUser eauser = EaUser.Instance;

			bool bNonGoodsSale = CorpCache.Get(eauser.CorpID).GetConfig("ZXT_NonGoodsSale") == "1";
			
			// ais must be a comma-separated list of integers before it is placed in IN(); "2,3"
			// passes, and "2,,3" fails because the empty element is not a number.
			if(!IsIDList(ais)) return "提交失败！";
  			DbOperator objDB = DbBridge.GetDbOperator();
			// Sets 结算状态=1 and leaves 结算单号 in place. The settle queries select only state 0 and the
			// recalculation queries only state 2, so these lines drop out of both.
			if (bNonGoodsSale) strSql = string.Format("UPDATE ZXT_产品销售单明细 SET 结算状态=1 WHERE AI IN({0})", ais);
			else strSql = string.Format("UPDATE JXCX_销售订单明细 SET 结算状态=1 WHERE AI IN({0})", ais);
  			// A single statement with no explicit transaction; success means the empty string and
  			// failure the generic message.
  			bln = objDB.ExecSqlCommand(strSql);
  			objDB.Dispose();
  			if(bln) return string.Empty;
  			else return "提交失败！";
  		}
		/// <summary>
  		/// 重新结算指定结算单的提成收入
  		/// </summary>
  		public static bool SettleSaleAgain(Object id) {
  			bool bln = true;
  			string strSql = string.Empty;
			EaUser eauser = EaUser.Instance;

			bool bNonGoodsSale = CorpCache.Get(eauser.CorpID).GetConfig("ZXT_NonGoodsSale") == "1";
			
   			DbOperator objDB = DbBridge.GetDbOperator();
   			// The loop runs once; break carries the failure or success flag to the
   			// dispose-and-return at the end.
   			while(bln) {
				String moneyField =GetMoneyField( CorpCache.Get(eauser.CorpID).GetConfig("ZXT_TiChenPriceType"));
				// Recomputes the totals from the lines still at 结算状态=2 under this settlement ID,
				// so after UnSettleSelectedSale the released lines are no longer counted.
				if (bNonGoodsSale) strSql = string.Format("SELECT SUM({1}) AS 结算金额, SUM(({1})*T2.团队结算) AS 团队结算金额 FROM ZXT_产品销售单明细 T " +
					"INNER JOIN ZXT_产品信息 T2 ON 结算单号={0} AND T.结算状态=2 AND T.商品编号=T2.ID", id,moneyField);
				else strSql = string.Format("SELECT SUM({1}) AS 结算金额, SUM(({1})*T2.团队结算) AS 团队结算金额 FROM JXCX_销售订单明细 T " +
					"INNER JOIN JXCI_商品信息 T2 ON 结算单号={0} AND T.结算状态=2 AND T.商品编号=T2.ID", id, moneyField);
   				DataTable dtSale = objDB.ExecSqlForTable(strSql);
  				// A null result table is treated as a query failure.
  				if(dtSale == null) {
  					bln = false;
  					break;
  				}
				// Overwrites the stored totals rather than adding to them, unlike the update in
				// SettleSelectedSale.
				strSql = string.Format("UPDATE ZXT_业务员业绩结算 SET 结算金额=@结算金额,团队结算金额=@团队结算金额,结算时间=@结算时间 WHERE ID={0}",id);
  				// An aggregate without GROUP BY yields exactly one row, so Rows[0] exists; with no
  				// matching lines its sums are NULL.
  				DataRow dr = dtSale.Rows[0];
  				SqlParameter[] objParam = new SqlParameter[]{
 					new SqlParameter("@结算金额",dr["结算金额"]),
 					new SqlParameter("@团队结算金额",dr["团队结算金额"]),
 					new SqlParameter("@结算时间",DateTime.Now)
 				};
   				bln = objDB.ExecSqlCommand(strSql,objParam);
   				if(!bln) {
   					break;
   				}
  				break;
  			}
   			objDB.Dispose();
 			return bln;
  		}
 		/// <summary>
  		/// 计算所有销售员月收入统计
  		/// </summary>
  		/// <returns>0：没有营业额记录</returns>
  		public static string CalculateAllSalesmenIncome(int year, int month,bool byd) {
  			EaUser eauser = EaUser.Instance;
  			// The proportion setting must exist before calculating; CalculateOneSalesmanTurnover
  			// uses it as the fallback rate when a product has no rate of its own.
  			string strProportion = CorpCache.Get(eauser.CorpID).GetConfig("ZXT_TiChenProportion");
  			if(string.IsNullOrEmpty(strProportion)) {
  				return "请先在该模块【功能参数设置】中设置提成比例！";
  			}
  			string strTichenType = CorpCache.Get(eauser.CorpID).GetConfig("ZXT_TiChenPriceType");
  			// A missing price type defaults to "1", which GetMoneyField maps to 金额.
  			if(string.IsNullOrEmpty(strTichenType)) strTichenType = "1";
  			
  			DbOperator objDB = DbBridge.GetDbOperator();
  			
  			// A person whose TichenType is 0 takes the company's price type inside the SQL, so
  			// later code sees an effective value.
  			DataTable dtPerson = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr, 
					string.Format("SELECT UserID,PersonName,PUserID,基本工资,是否兼职," +
							"(CASE WHEN TichenType=0 THEN {0} ELSE TichenType END) AS TichenType " +
							"FROM ZZ_Person WHERE CorpID={1} AND IsSalesman=1",strTichenType,eauser.CorpID));
			DataTable dtSettleVoucher = objDB.ExecSqlForTable(string.Format("SELECT ID,结算金额,团队结算金额,业务员编号 FROM ZXT_业务员业绩结算 WHERE CorpID={2} AND 年度={0} AND 月份={1}",year,month,eauser.CorpID));
  			// "0" tells the caller that no settlement records exist for the month, and no
  			// statistics are written.
  			if(dtSettleVoucher == null || dtSettleVoucher.Rows.Count==0) {
  				objDB.Dispose();
  				return "0";
  			}
			
  			// "1" means statistics for the month were already completed (统计时间 set); byd=true skips
  			// this guard and recalculates over the existing rows.
  			if(!byd && objDB.CheckExistRecord("ZXT_业务员收入统计",string.Format("年度={0} AND 月份={1} AND CorpID={2} AND 统计时间 IS NOT NULL",year,month,eauser.CorpID))) {
   				objDB.Dispose();
  				return "1";
  			}

  			bool bln = true;
  			// One transaction covers every turnover row and every bonus update, so a failure in
  			// any person rolls back the whole month.
  			objDB.BeginTrans();
  			while(true) { // 此循环只执行一次,跳出用break
				List<String> listIDs = new List<string>();
				foreach(DataRow dr in dtSettleVoucher.Rows)
					listIDs.Add(dr["业务员编号"].ToString());
				// First pass: salespeople without a settlement record still get a statistics row
				// (null settlement, zero amounts), so they can carry 下级团队结算金额 for their
				// subordinates.
				foreach(DataRow dr in dtPerson.Rows) {	// 第一级: 没有销售的人也算
					if (listIDs.Contains(dr["UserID"].ToString())) continue;
					bln = CalculateOneSalesmanTurnover(objDB, null, dtPerson, year, month, dr["UserID"].ToString(), eauser.CorpID);
					if(!bln) break;
				}
  				if(!bln) break;
 				// Second pass: each settlement record gives its owner the turnover totals and the
 				// commission income.
 				foreach(DataRow dr in dtSettleVoucher.Rows) {
 					bln = CalculateOneSalesmanTurnover(objDB, dr, dtPerson, year, month, dr["业务员编号"].ToString(), eauser.CorpID);
 					if(!bln) break;
 				}
  				if(!bln) break;
   				
 				// 计算提成收入
 				DataTable dtCommissionRule = objDB.ExecSqlForTable("SELECT * FROM ZXT_导师奖金分配规则 WHERE CorpID="+eauser.CorpID);
				
 				// Reads back the rows just written. All turnover rows must exist before this step,
 				// because each person's bonus subtracts the bonuses of their direct subordinates,
 				// which are looked up in dtIncome.
 				DataTable dtIncome = objDB.ExecSqlForTable(string.Format("SELECT ID,结算金额,下级团队结算金额,提成收入,业务员编号 FROM ZXT_业务员收入统计 WHERE CorpID={2} AND 年度={0} AND 月份={1}",year,month,eauser.CorpID));
 				foreach(DataRow dr in dtIncome.Rows) {
 					bln = _calculateOneSalesmanIncome(objDB, dtPerson, dtCommissionRule, dtIncome, dr, year, month);
 					if(!bln) break;
 				}
  				if(!bln) break;

  				break;
   			}
  			if(bln) objDB.CommitTrans();
  			else objDB.RollTrans();
   			objDB.Dispose();
  			if(bln) return string.Empty;
  			else {
  				return "计算失败！";
  			}
  		}

  		/// <summary>
  		/// 计算某位销售员月收入统计
  		/// </summary>
  		/// <returns>-1.不是业务员;0：没有营业额记录;1：工资已发放</returns>
		public static String CalculateOneSalesmanIncome(int year, int month, String userID,bool byd) {
  			EaUser eauser = EaUser.Instance;
  			string strProportion = CorpCache.Get(eauser.CorpID).GetConfig("ZXT_TiChenProportion");
  			if(string.IsNullOrEmpty(strProportion)) {
  				return "请先在该模块【功能参数设置】中设置提成比例！";
  			}
  			string strTichenType =  CorpCache.Get(eauser.CorpID).GetConfig("ZXT_TiChenPriceType");
  			if(string.IsNullOrEmpty(strTichenType)) strTichenType = "1";
  			
  			DbOperator objDB = DbBridge.GetDbOperator();
  			
            // Unlike the other methods, the person list is read through objDB with a four-part
            // table name instead of the framework connection.
            DataTable dtPerson = objDB.ExecSqlForTable(
					string.Format("SELECT UserID,PersonName,PUserID,基本工资,是否兼职," +
							"(CASE WHEN TichenType=0 THEN {0} ELSE TichenType END) AS TichenType " +
							"FROM LS_EAF.hdea_eaf.dbo.ZZ_Person WHERE CorpID={1} AND IsSalesman=1",strTichenType,eauser.CorpID));

            // "-1" when userID is not numeric or is not among the company's salespeople; IsID runs
            // first, so the filter string is built only from a numeric value.
            if(!IsID(userID) || dtPerson.Select("UserID='"+userID+"'").Length==0) {
  				objDB.Dispose();
  				return "-1";
  			}
  			DataTable dtSettleVoucher = objDB.ExecSqlForTable(string.Format("SELECT ID,结算金额,团队结算金额,业务员编号 FROM ZXT_业务员业绩结算 WHERE CorpID={2} AND 年度={0} AND 月份={1}",year,month,eauser.CorpID));
  			// "0" when this user has no settlement record for the month.
  			if(dtSettleVoucher == null || dtSettleVoucher.Select("业务员编号="+userID).Length==0) {
  				objDB.Dispose();
  				return "0";
  			}
  			
  			if(!byd && objDB.CheckExistRecord("ZXT_业务员收入统计",string.Format("年度={0} AND 月份={1} AND 业务员编号={2} AND 统计时间 IS NOT NULL",year,month,userID))) {
   				objDB.Dispose();
  				return "1";
  			}
  			bool bln = true;
  			objDB.BeginTrans();
  			while(true) { 	// 此循环只执行一次,跳出用break
  				// Writes turnover rows for the user and, recursively, for subordinates that have
  				// settlement records.
  				bln = CalculateGroupSalesmenTurnover(objDB, dtSettleVoucher, dtPerson, year, month, userID, eauser.CorpID);
  				if(!bln) break;
 
  				// 计算提成收入
 				DataTable dtCommissionRule = objDB.ExecSqlForTable("SELECT * FROM ZXT_导师奖金分配规则 WHERE CorpID="+eauser.CorpID);
 				// The income rows are limited to the user and all descendants, but only the user's
 				// own row is updated below.
 				DataTable dtIncome = objDB.ExecSqlForTable(string.Format("SELECT ID,结算金额,下级团队结算金额,提成收入,业务员编号,业务员 FROM " +
						"ZXT_业务员收入统计 WHERE 年度={0} AND 月份={1} AND 业务员编号 IN({2})",year,month,GetGroupSalesmanIDs(dtPerson,userID)));
				if(dtIncome == null) {
					bln = false;
					break;
				}
				// The user's row exists here because the user has a settlement record and the
				// turnover step just wrote it.
				DataRow drIncome = dtIncome.Select("业务员编号="+userID)[0];
				bln = _calculateOneSalesmanIncome(objDB, dtPerson, dtCommissionRule, dtIncome, drIncome, year, month);
 				if(!bln) break;
   				
  				break;
   			}
  			if(bln) objDB.CommitTrans();
  			else objDB.RollTrans();
   			objDB.Dispose();
  			if(bln) return string.Empty;
  			else {
  				return "计算失败！";
  			}
  		}
  		
		/// <summary>
		/// 计算销售员月收入统计
		/// </summary>
		private static bool _calculateOneSalesmanIncome(DbOperator objDB, DataTable dtPerson
				, DataTable dtCommissionRule, DataTable dtIncome, DataRow drIncome
				, int year, int month) {
 			bool bln = true;
			Decimal selfIncome = 0;
			Decimal deCommissionProfit = 0;
			Decimal commission = 0;
			
			string userID = drIncome["业务员编号"].ToString();
  			// 业绩提成
 			selfIncome = GetSalesmenCommission(dtCommissionRule,Convert.ToDecimal(drIncome["下级团队结算金额"]));

  			// For each direct subordinate with a statistics row, their own bonus is computed on
  			// their 下级团队结算金额 and subtracted. With rules 0→0.05 and 10000→0.10, a user at 20000
  			// earns 2000; a child at 5000 costs 250, leaving 1750.
  			DataRow[] drs = dtPerson.Select("PUserID="+userID);
  			foreach(DataRow dr in drs) {
 				if(dtIncome.Select("业务员编号="+dr["UserID"]).Length>0)
 					deCommissionProfit += GetSalesmenCommission(dtCommissionRule,Convert.ToDecimal(dtIncome.Select("业务员编号="+dr["UserID"])[0]["下级团队结算金额"]));
  			}
  			commission = selfIncome - deCommissionProfit;
   			// 总收入 becomes this bonus plus the stored 提成收入; setting 统计时间 marks the row as done,
   			// which the "1" guards in the public methods check.
   			bln = objDB.ExecSqlCommand(string.Format("UPDATE ZXT_业务员收入统计 SET 奖金收入={0},总收入={0}+{2},统计时间=GETDATE() WHERE  ID={1}",commission,drIncome["ID"],drIncome["提成收入"]));
   			
  			return bln;
  		}

		/// <summary>
		/// 获取销售员提成总数
		/// </summary>
		public static Decimal GetSalesmenCommission(DataTable dtCommissionRule,Decimal sales) {
  			Decimal perc = 0;
 			// Takes the largest 上级奖金比例 among the rules whose 下级销售额 threshold is at or below sales;
 			// with no matching rule, or an empty table, the rate is 0.
 			foreach(DataRow dr in dtCommissionRule.Rows) {
 				if(Convert.ToDecimal(dr["下级销售额"]) <= sales) {
 					if(Convert.ToDecimal(dr["上级奖金比例"])>perc)
 						perc = Convert.ToDecimal(dr["上级奖金比例"]);
   				}
  			}
  			// Returns the amount, not the rate: sales of 20000 at rate 0.10 gives 2000.
  			return perc * sales;
 		}
		/// <summary>
		/// 获取销售员奖金比例
		/// </summary>
		public static Decimal GetSalesmenBonusPercent(DataTable dtCommissionRule,Decimal sales) {
  			// Same selection as GetSalesmenCommission but returns only the rate; the HTML
  			// explanation relies on the two staying in step.
  			Decimal perc = 0;
 			foreach(DataRow dr in dtCommissionRule.Rows) {
 				if(Convert.ToDecimal(dr["下级销售额"]) <= sales) {
 					if(Convert.ToDecimal(dr["上级奖金比例"])>perc)
 						perc = Convert.ToDecimal(dr["上级奖金比例"]);
   				}
  			}
  			return perc;
 		}
   		
  		/// <summary>
  		/// 计算销售员月营业额统计
  		/// </summary>
  		private static bool CalculateGroupSalesmenTurnover(DbOperator objDB, DataTable dtSettleVoucher, DataTable dtPerson, int year, int month, string userID, int corpID) {
   			bool bln = true;
  			// A user without a settlement record gets a zero row, and the recursion stops there,
  			// so that user's subordinates are not visited from this branch.
  			if(dtSettleVoucher.Select(string.Format("业务员编号={0}",userID)).Length == 0) {
  				// 没有营业额记录：如计算全部时，没有销售的人也算
  				return CalculateOneSalesmanTurnover(objDB, null, dtPerson, year, month, userID, corpID);
  			} else {
  				bln = CalculateOneSalesmanTurnover(objDB,dtSettleVoucher.Select(string.Format("业务员编号={0}",userID))[0], dtPerson, year, month, userID, corpID);
  				if(!bln) return bln;
  				// Recurses into each direct subordinate in turn and stops at the first failure.
  				DataRow[] subRows = dtPerson.Select("PUserID="+userID);
  				foreach(DataRow dr in subRows) {
  					bln = CalculateGroupSalesmenTurnover(objDB,dtSettleVoucher, dtPerson, year, month, dr["UserID"].ToString(), corpID);
   					if(!bln) break;
  				}
  				return bln;
  			}
  		}

  		/// <summary>
  		/// 计算销售员月营业额统计
  		/// </summary>
  		private static bool CalculateOneSalesmanTurnover(DbOperator objDB, DataRow drSettleVoucher, DataTable dtPerson, int year, int month, string userID, int corpID) {
  			string strSql = "";
  			EaUser eauser = EaUser.Instance;
  			// These defaults matter only when no settlement record is passed, in which case
  			// incomeSelf stays 0.
  			string strMoneyField = "金额";
  			string strPercField = "提成比例"; //判断是否兼职，决定用取值范围
  			Decimal totalTurnover = 0;
  			Decimal teamTurnover = 0;
 			Decimal subTeamTurnover = 0;
  			Decimal incomeSelf = 0;
  			
  			if(drSettleVoucher != null) {
  				totalTurnover = Convert.ToDecimal(drSettleVoucher["结算金额"]);
  				teamTurnover = Convert.ToDecimal(drSettleVoucher["团队结算金额"]);
  			}
  			// The person must be in dtPerson; Select(...)[0] throws otherwise.
  			DataRow drPerson = dtPerson.Select("UserID="+userID)[0];
  			if(drSettleVoucher != null) {
				bool bNonGoodsSale = CorpCache.Get(eauser.CorpID).GetConfig("ZXT_NonGoodsSale") == "1";
  				// The company proportion is the fallback rate whenever a product's rate column is
  				// NULL.
  				Decimal perc = Convert.ToDecimal(CorpCache.Get(eauser.CorpID).GetConfig("ZXT_TiChenProportion"));
  				string eachComm = drPerson["TichenType"].ToString();
  				// A person's own TichenType wins; 0 or empty falls back to the company price type.
  				if(string.IsNullOrEmpty(eachComm) || eachComm=="0") eachComm = CorpCache.Get(eauser.CorpID).GetConfig("ZXT_TiChenPriceType");
  				strMoneyField = GetMoneyField(eachComm);
  				// Part-time salespeople are paid from the 兼职提成 column instead of 提成比例.
  				if(drPerson["是否兼职"].ToString()=="1") strPercField="兼职提成";
				// Commission is SUM(money × ISNULL(product rate, fallback)) over the lines stamped
				// with this settlement ID; a line worth 1000 with no product rate and a fallback
				// of 0.03 contributes 30.
				if (bNonGoodsSale) strSql = string.Format(
							"SELECT SUM({1}*ISNULL({2},{3})) AS 提成收入 " +
							"FROM ZXT_产品销售单明细 T INNER JOIN ZXT_产品信息 T2 " +
  							"ON 结算单号={0} AND T.结算状态=2 AND T.商品编号=T2.ID",
							drSettleVoucher["ID"],strMoneyField,strPercField,perc);
				else strSql = string.Format(
							"SELECT SUM({1}*ISNULL({2},{3})) AS 提成收入 " +
							"FROM JXCX_销售订单明细 T INNER JOIN JXCI_商品信息 T2 " +
  							"ON 结算单号={0} AND T.结算状态=2 AND T.商品编号=T2.ID",
							drSettleVoucher["ID"],strMoneyField,strPercField,perc);
 				DataRow dr = objDB.ExecSqlForDataRow(strSql);
 				// A NULL sum, meaning no matching lines, leaves incomeSelf at 0.
 				if(dr != null && dr[0]!=DBNull.Value) {
 					incomeSelf = Convert.ToDecimal(dr[0]);
   				}
			}

  			// 下级团队结算金额 sums the 团队结算金额 of every descendant's settlement record for the month, at
  			// all depths; with no descendants it stays 0.
  			string subSalesIDs = GetSubSalesmanIDs(dtPerson,userID);
  			if(!string.IsNullOrEmpty(subSalesIDs)) {
   				strSql = string.Format("SELECT SUM(团队结算金额) AS 下级团队结算金额 " +
  									"FROM ZXT_业务员业绩结算 " +
  									"where 年度={0} AND 月份={1} AND 业务员编号 IN({2})",
  									year,month,subSalesIDs
  									);
  				DataRow dr = objDB.ExecSqlForDataRow(strSql);
  				if(dr != null && dr[0]!=DBNull.Value) {
   					subTeamTurnover = Convert.ToDecimal(dr[0]);
   				}
  			}

  			// One statistics row per user, year and month: an existing row is updated in place,
  			// otherwise a new one is inserted.
  			if(objDB.CheckExistRecord("ZXT_业务员收入统计"
 					, string.Format("业务员编号 ={0} AND 年度={1} AND 月份={2}",userID,year,month))) {
				strSql = string.Format("UPDATE ZXT_业务员收入统计 SET 结算金额={0},团队结算金额={1},下级团队结算金额={2},提成收入={3} "+
  							"WHERE 业务员编号 ={4} AND 年度={5} AND 月份={6}",
  							totalTurnover,teamTurnover,subTeamTurnover,incomeSelf,userID,year,month);
  			} else {
 				string incomeId = objDB.GetNewID(eauser.CorpID.ToString(), "ZXT_业务员收入统计", "ID",9,"CorpID="+eauser.CorpID);
   				// The person and operator names go in as the @业务员 and @统计人 parameters; the numeric
   				// values are formatted into the SQL text.
   				strSql = string.Format("INSERT INTO ZXT_业务员收入统计(ID,年度,月份,业务员编号,业务员,结算金额,团队结算金额,下级团队结算金额,提成收入,统计人编号,统计人,CorpID)" +
   							"VALUES({11},{0},{1},{2},@业务员,{4},{5},{6},{7},{8},@统计人,{10})",
  							year,month,userID,drPerson["PersonName"],totalTurnover,teamTurnover,subTeamTurnover,incomeSelf,
  							eauser.UserID,eauser.UserName,corpID,incomeId);
  			}

  			// The same two parameters are supplied to both the UPDATE and the INSERT.
  			return objDB.ExecSqlCommand(strSql, new SqlParameter[] { new SqlParameter("@业务员", drPerson["PersonName"].ToString()), new SqlParameter("@统计人", eauser.UserName) });
  		}
  
  		private static String GetMoneyField(String tichenType) {
  			string moneyField = "金额";
  			// Maps a price-type code to an SQL expression over detail and product columns; an
  			// unknown code, or null, falls to the default 金额.
  			switch(tichenType) {
  				case "1":
  					moneyField = "金额";
   					break;
  				case "2":
  					moneyField = "数量*(单价-进货价)";
  					break;
  				case "3":
  					moneyField = "进货价";
  					break;
  				case "4":
  					moneyField = "市场价";
  					break;
  				case "5":
  					moneyField = "零售价";
  					break;
  				case "6":
  					moneyField = "最低售价";
  					break;
  				default:
  					moneyField = "金额";
  					break;
  			}
  			return moneyField;
  		}

		/// <summary>
		/// userID加上他下属人员的ID字符串,包括他自己
		/// </summary>
		private static String GetGroupSalesmanIDs(DataTable dtPerson, String userID) {
			// With no table passed in, the salesperson list is loaded from the framework database;
			// if it is still null, an empty string is returned.
			if (dtPerson == null) dtPerson = StaticSqlDbOperator.ExecSqlForTable(
            		Common.FrameWorkSqlConnStr, 
            		"SELECT UserID,PUserID FROM ZZ_Person " +
            		"WHERE CorpID=" + EaUser.Instance.CorpID + " AND IsSalesman=1"
            		);
			if (dtPerson == null) return String.Empty;
			
 			String groupIDsClassString = GetSubSalesmanIDs(dtPerson,userID);
 			// The result always lists userID first. Example: 5 with children 7 and 8, where 7 has
 			// child 9, gives "5,7,9,8".
 			if(String.IsNullOrEmpty(groupIDsClassString)) return userID;
 			else return userID+","+groupIDsClassString;
		}

		private static String GetSubSalesmanIDs(String parentID) {
			// Passing null makes the overload reload the salesperson list on every call.
			return GetSubSalesmanIDs(null, parentID);
		}

		private static String GetSubSalesmanIDs(DataTable dtPerson,String parentID) {
			
			if (dtPerson == null) dtPerson = StaticSqlDbOperator.ExecSqlForTable(
            		Common.FrameWorkSqlConnStr, 
            		"SELECT UserID,PUserID FROM ZZ_Person " +
            		"WHERE CorpID=" + EaUser.Instance.CorpID + " AND IsSalesman=1"
            		);
            		
  			string result="";
  			string temp="";
  			// Depth-first walk over PUserID links; these must form a tree, since a cycle would
  			// recurse without end.
  			DataRow[] drs = dtPerson.Select("PUserID="+parentID);
  			foreach(DataRow dr in drs) {
  				result+= ","+dr["UserID"];
  				temp = GetSubSalesmanIDs(dtPerson,dr["UserID"].ToString());
  				if(!String.IsNullOrEmpty(temp)) result += "," + temp;
  			}
  			// Drops the leading comma that each appended entry carries.
  			if(!String.IsNullOrEmpty(result)) result = result.Substring(1);
  			return result;
  		}

		/// <summary>
		/// 是否为数字编号
		/// </summary>
		private static bool IsID(String id) {
			long value;
			// Trims, then accepts any value long.TryParse takes, including a leading sign; null or
			// empty is rejected first.
			return !String.IsNullOrEmpty(id) && long.TryParse(id.Trim(), out value);
		}

		/// <summary>
		/// 是否为逗号分隔的数字编号列表
		/// </summary>
		private static bool IsIDList(String ids) {
			if (String.IsNullOrEmpty(ids)) return false;
			// Every comma-separated element must pass IsID, so empty elements or trailing commas
			// fail.
			foreach (String id in ids.Split(',')) {
				if (!IsID(id)) return false;
			}
			return true;
		}
 
		/// <summary>
  		/// 我的所有下级的结算记录
  		/// </summary>
  		public static DataTable MyAllSubSettle(Object sqlWhere,Object orderBy,Object pageSize,Object pageIndex) {
  			DbOperator objDB = DbBridge.GetDbOperator();
            int affectRows = 0;
            String userID = EaUser.Instance.LoginUserID.ToString();
            string subs = GetSubSalesmanIDs(userID);
            // With no subordinates, "0>1" makes the query return nothing. A caller's sqlWhere can
            // carry the placeholder SQLWHERE, which is replaced by the generated condition.
            if (String.IsNullOrEmpty(subs)) {
	            if(String.IsNullOrEmpty((String)sqlWhere)) sqlWhere = "0>1";
	            else sqlWhere = sqlWhere.ToString().Replace("SQLWHERE", "0>1");
  			} else {
	            if(String.IsNullOrEmpty((String)sqlWhere)) sqlWhere = "业务员编号 IN(" + GetSubSalesmanIDs(userID) + ")";
	            else sqlWhere = sqlWhere.ToString().Replace("SQLWHERE", "业务员编号 IN(" + GetSubSalesmanIDs(userID) + ")");
  			}
  
  			// Pages ZXT_业务员业绩结算 by ID; affectRows receives the total match count.
  			DataTable dtSettle = objDB.GetPagingDataTable(
 					"ZXT_业务员业绩结算", "*", "ID",Convert.ToInt32(pageSize),Convert.ToInt32(pageIndex),
  					sqlWhere.ToString(), orderBy.ToString(), ref affectRows
  					);
   			// The total count is returned as the name of an extra empty column, which the caller
   			// reads from the column name.
   			dtSettle.Columns.Add(new DataColumn(affectRows.ToString(),Type.GetType("System.String")));
   			objDB.Dispose();

  			return dtSettle;
  		}
 
		/// <summary>
  		/// 我的所有下级的提成记录
  		/// </summary>
  		public static DataTable MyAllSubIncome(Object sqlWhere,Object orderBy,Object pageSize,Object pageIndex) {
  			DbOperator objDB = DbBridge.GetDbOperator();
            int affectRows = 0;
            String userID = EaUser.Instance.LoginUserID.ToString();
            string subs = GetSubSalesmanIDs(userID);
            // Same placeholder handling as MyAllSubSettle, applied to the income statistics table.
            if (String.IsNullOrEmpty(subs)) {
	            if(String.IsNullOrEmpty((String)sqlWhere)) sqlWhere = "0>1";
	            else sqlWhere = sqlWhere.ToString().Replace("SQLWHERE", "0>1");
  			} else {
	            if(String.IsNullOrEmpty((String)sqlWhere)) sqlWhere = "业务员编号 IN(" + GetSubSalesmanIDs(userID) + ")";
	            else sqlWhere = sqlWhere.ToString().Replace("SQLWHERE", "业务员编号 IN(" + GetSubSalesmanIDs(userID) + ")");
  			}
  
  			DataTable dtSettle = objDB.GetPagingDataTable(
 					"ZXT_业务员收入统计", "*", "ID",Convert.ToInt32(pageSize),Convert.ToInt32(pageIndex),
  					sqlWhere.ToString(), orderBy.ToString(), ref affectRows
  					);
   			dtSettle.Columns.Add(new DataColumn(affectRows.ToString(),Type.GetType("System.String")));
   			objDB.Dispose();

  			return dtSettle;
  		}
 
		/// <summary>
  		/// 我的所有下级的成员列表
  		/// </summary>
  		public static DataTable MyAllSubTeam(Object sqlWhere,Object orderBy,Object pageSize,Object pageIndex) {
  			// Team members are read from ZZ_Person over the framework connection, filtered by
  			// UserID and paged on the Item column.
  			DbOperator objDB = DbBridge.GetDbOperator(Common.FrameWorkSqlConnStr);
            int affectRows = 0;
            String userID = EaUser.Instance.LoginUserID.ToString();
            string subs = GetSubSalesmanIDs(userID);
            if (String.IsNullOrEmpty(subs)) {
	            if(String.IsNullOrEmpty((String)sqlWhere)) sqlWhere = "0>1";
	            else sqlWhere = sqlWhere.ToString().Replace("SQLWHERE", "0>1");
  			} else {
	            if(String.IsNullOrEmpty((String)sqlWhere)) sqlWhere = "UserID IN(" + GetSubSalesmanIDs(userID) + ")";
	            else sqlWhere = sqlWhere.ToString().Replace("SQLWHERE", "UserID IN(" + GetSubSalesmanIDs(userID) + ")");
  			}
  
  			DataTable dtSettle = objDB.GetPagingDataTable(
 					"ZZ_Person", "*", "Item",Convert.ToInt32(pageSize),Convert.ToInt32(pageIndex),
  					sqlWhere.ToString(), orderBy.ToString(), ref affectRows
  					);
   			dtSettle.Columns.Add(new DataColumn(affectRows.ToString(),Type.GetType("System.String")));
   			objDB.Dispose();

  			return dtSettle;
  		}
 
 		/// <summary>
  		/// 业务员收入公式解释
  		/// </summary>
 		public static String GetIncomeCalculateHTML(int year, int month,String userID) {
 			System.Text.StringBuilder strHtml = new System.Text.StringBuilder();
 			System.Text.StringBuilder strd = new System.Text.StringBuilder();
 			System.Text.StringBuilder strp = new System.Text.StringBuilder();
 			System.Text.StringBuilder strs = new System.Text.StringBuilder();
 			System.Text.StringBuilder strIncome = new System.Text.StringBuilder();
  			
  			List<String> listProfit = new List<string>();
  			List<String> listPerc = new List<string>();
  			
  			EaUser eauser = EaUser.Instance;
  			string strTichenType = CorpCache.Get(eauser.CorpID).GetConfig("ZXT_TiChenPriceType");
  			if(string.IsNullOrEmpty(strTichenType)) strTichenType = "1";
  			
  			DbOperator objDB = DbBridge.GetDbOperator();
  			
            DataTable dtPerson = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr, 
					string.Format("SELECT UserID,PersonName,PUserID,基本工资,是否兼职," +
							"(CASE WHEN TichenType=0 THEN {0} ELSE TichenType END) AS TichenType " +
							"FROM ZZ_Person WHERE CorpID={1} AND IsSalesman=1",strTichenType,eauser.CorpID));//提供销售额提成
  			// Stops early unless userID is numeric and is a salesperson of the current company.
  			if(!IsID(userID) || dtPerson.Select("UserID="+userID).Length==0) {
  				return "你不是业务员！";
  			}
  			DataTable dtIncome = objDB.ExecSqlForTable(string.Format("SELECT 业务员编号,结算金额,团队结算金额,下级团队结算金额,提成收入,奖金收入 FROM " +
					"ZXT_业务员收入统计 WHERE CorpID={3} AND 年度={0} AND 月份={1} AND 业务员编号 IN({2})",year,month,GetGroupSalesmanIDs(dtPerson,userID),eauser.CorpID));
  			if(dtIncome.Rows.Count==0) {
  				return "对不起，这个月您及您的团队没有销售记录！";
  			}
  			// Assumes the user's own statistics row is present whenever the group has rows;
  			// Select(...)[0] throws otherwise.
  			DataRow drIncome = dtIncome.Select("业务员编号="+userID)[0];
			DataTable dtCommissionRule = objDB.ExecSqlForTable("SELECT * FROM ZXT_导师奖金分配规则 WHERE CorpID="+eauser.CorpID);

 			Decimal selfIncome = 0;
			Decimal deCommissionProfit = 0;
			Decimal commission = 0;
			Decimal incomeSelf = 0;
			
 			// Recomputes the bonus from stored 下级团队结算金额 values with the same formula as
 			// _calculateOneSalesmanIncome, instead of reading 奖金收入.
 			selfIncome = GetSalesmenCommission(dtCommissionRule,Convert.ToDecimal(drIncome["下级团队结算金额"]));

			strd.Append(string.Format("您下级团队结算金额="));
			strp.Append(string.Format("您的团队领导奖金="));
			strs.Append(string.Format("您自已销售提成="));
			strIncome.Append(string.Format("您的收入="));
  			DataRow[] drs = dtPerson.Select("PUserID="+userID);
  			DataRow dr = null;
  			// Counts direct subordinates that have statistics rows; when there are none, the
  			// breakdown is shown as "0".
  			int subCount = 0;	// 没有直属下级，不能显示公式
  			foreach(DataRow drsub in drs) {
 				if(dtIncome.Select("业务员编号="+drsub["UserID"]).Length>0) {
 					dr = dtIncome.Select("业务员编号="+drsub["UserID"])[0];
 					deCommissionProfit += GetSalesmenCommission(dtCommissionRule,Convert.ToDecimal(dtIncome.Select("业务员编号="+drsub["UserID"])[0]["下级团队结算金额"]));
					
					// Each child's share is its 团队结算金额 plus its own 下级团队结算金额, rounded; children at
					// 300+200 and 100+0 show "(300+200) + (100+0)", which together equal the
					// parent's 600.
					listProfit.Add(string.Format("({0}+{1})",Math.Round(Convert.ToDecimal(dr["团队结算金额"]),0),Math.Round(Convert.ToDecimal(dr["下级团队结算金额"]),0)));
					// Each subtracted bonus is shown as the child's amount times its rule rate,
					// rounded to a whole percent.
					listPerc.Add(string.Format("({0}*{1}{2})",Math.Round(Convert.ToDecimal(dr["下级团队结算金额"]),0),Math.Round(Convert.ToDecimal(GetSalesmenBonusPercent(dtCommissionRule,Convert.ToDecimal(dr["下级团队结算金额"]))*100),0),"%"));
					subCount++;
  				}
  			}
  			commission = selfIncome - deCommissionProfit;
 			// Own commission is rounded to a whole number here, while the bonus amounts keep their
 			// decimals.
 			incomeSelf = Math.Round(Convert.ToDecimal(drIncome["提成收入"]),0);

  			if(subCount > 0) {
				// Two adjacent anchors swap on click, total to breakdown and back; they are
				// appended with nothing in between, so nextSibling and previousSibling find each
				// other.
				strd.Append(string.Format("<a href=\"javascript:void(0)\" onclick=\"$(this).hide();$(this.nextSibling).show();\">{0}</a>",Math.Round(Convert.ToDecimal(drIncome["下级团队结算金额"]),0)));
				strd.Append(string.Format("<a style=\"display:none;\"  onclick=\"$(this).hide();$(this.previousSibling).show();\">{0}</a>",string.Join(" + ",listProfit.ToArray())));
				
				strp.Append(string.Format("{0}*{1}%-<a href=\"javascript:void(0)\" onclick=\"$(this).hide();$(this.nextSibling).show();\">{2}</a>",
						Math.Round(Convert.ToDecimal(drIncome["下级团队结算金额"]),0),
						Math.Round(Convert.ToDecimal(GetSalesmenBonusPercent(dtCommissionRule,Convert.ToDecimal(drIncome["下级团队结算金额"]))*100),0),
						deCommissionProfit
						));
				strp.Append(string.Format("<a style=\"display:none;\"  onclick=\"$(this).hide();$(this.previousSibling).show();\">({0})</a>",string.Join(" + ",listPerc.ToArray())));
				strp.Append(string.Format("={0}",commission));
  			} else {
				strd.Append("0");
				strp.Append("0");
  			}
			strs.Append(incomeSelf);
			// The total mirrors 总收入 from _calculateOneSalesmanIncome, but uses the rounded 提成收入.
			strIncome.Append(string.Format("{0}+{1}={2}",incomeSelf,commission,incomeSelf+commission));

  			objDB.Dispose();
  			
  			strHtml.Length = 0;
  			// Two fixed lines state the formula, followed by four lines with this user's figures.
  			strHtml.Append("<div class=\"bds\">您的收入=自已销售提成+团队领导奖金</div>");
  			strHtml.Append("<div class=\"bds\">您的团队领导奖金=您的整个团队领导奖金 - 您的直属下级团队领导奖金之和</div>");
  			strHtml.Append("<br/>");
  			strHtml.Append(string.Format("<div class=\"bds\">{0}</div>",strd.ToString()));
  			strHtml.Append(string.Format("<div class=\"bds\">{0}</div>",strp.ToString()));
  			strHtml.Append(string.Format("<div class=\"bds\">{0}</div>",strs.ToString()));
  			strHtml.Append(string.Format("<div class=\"bds\">{0}</div>",strIncome.ToString()));
  
  			return strHtml.ToString();
   		}
 	}
}
