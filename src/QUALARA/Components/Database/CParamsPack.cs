using System;
using System.Collections;

namespace QUALARA.Components.Database{
	/// <summary>
	/// 传递参数包
	/// </summary>
	public class CParamsPack{
		
		private int m_ParamNum;
		private ArrayList m_ParamList;

		/// <summary>
		/// 传递参数包构造函数
		/// </summary>
		public CParamsPack()
		{
			m_ParamNum = 0;
			m_ParamList = new ArrayList();
		}

		/// <summary>
		/// 取得参数个数
		/// </summary>
		public Int32 GetParamNum()
		{
			return m_ParamNum;
		}

		/// <summary>
		/// 添加新参数
		/// </summary>
		/// <param name="Param">参数结构</param>
		/// <returns>已添加新参数的总个数</returns>
		public Int32 AddNewItem(SParam Param)
		{
			m_ParamList.Add(Param);
			m_ParamNum++;
			return m_ParamList.Count;
		}

		/// <summary>
		/// 添加新参数(3个参数)
		/// </summary>
		/// <param name="ParamName">参数名</param>
		/// <param name="ParamValue">参数值</param>
		/// <param name="ParamType">参数类型</param>
		public Int32 AddNewItem(string ParamName,object ParamValue, string ParamType)
		{
			SParam param = new SParam();
			param.ParamName = ParamName;
			param.ParamType = ParamType;
			param.ParamValue = ParamValue;
			param.ParamOutput = false;
			return AddNewItem(param);
		}

		/// <summary>
		/// 添加新参数(4个参数)
		/// </summary>
		/// <param name="ParamName">参数名</param>
		/// <param name="ParamValue">参数值</param>
		/// <param name="ParamType">参数类型</param>
		/// <param name="ParamLength">参数长度</param>
		public Int32 AddNewItem(string ParamName,object ParamValue, string ParamType,string ParamLength)
		{
			SParam param = new SParam();
			param.ParamLength = ParamLength;
			param.ParamName = ParamName;
			param.ParamType = ParamType;
			param.ParamValue = ParamValue;
			param.ParamOutput = false;
			return AddNewItem(param);
		}

		/// <summary>
		/// 添加新参数(5个参数)
		/// </summary>
		/// <param name="ParamName">参数名</param>
		/// <param name="ParamValue">参数值</param>
		/// <param name="ParamType">参数类型</param>
		/// <param name="ParamLength">参数长度</param>
		/// <param name="ParamOutput">参数是否是输出参数</param>
		public Int32 AddNewItem(string ParamName,object ParamValue, string ParamType,string ParamLength, Boolean ParamOutput)
		{
			SParam param = new SParam();
			param.ParamLength = ParamLength;
			param.ParamName = ParamName;
			param.ParamType = ParamType;
			param.ParamValue = ParamValue;
			param.ParamOutput = ParamOutput;
			return AddNewItem(param);
		}

		/// <summary>
		/// 添加新参数(2个参数)
		/// </summary>
		/// <param name="ParamName">参数名</param>
		/// <param name="ParamValue">参数值</param>
		public Int32 AddNewItem(string ParamName,object ParamValue)
		{
			SParam param = new SParam();
			param.ParamName = ParamName;
			param.ParamValue = ParamValue;
			return AddNewItem(param);
		}

		/// <summary>
		/// 添加新参数（输出参数）
		/// </summary>
		/// <param name="ParamName">参数名</param>
		public Int32 AddOutputNewItem(string ParamName)
		{
			SParam param = new SParam();
			param.ParamName = ParamName;
			param.ParamOutput = true;
			return AddNewItem(param);
		}
		
		/// <summary>
		/// 添加新参数（输出参数）
		/// </summary>
		/// <param name="ParamName">参数名</param>
		/// <param name="ParamType">参数类型</param>
		/// <param name="ParamLength">参数大小</param>
		public Int32 AddOutputNewItem(string ParamName, string ParamType, string ParamLength)
		{
			SParam param = new SParam();
			param.ParamLength = ParamLength;
			param.ParamName = ParamName;
			param.ParamType = ParamType;
			param.ParamOutput = true;
			return AddNewItem(param);
		}
		/// <summary>
		/// 根据下标修改参数
		/// </summary>
		/// <param name="Param">修改后的参数包</param>
		/// <param name="Index">下标</param>
		/// <returns>是否修改成功</returns>
		public Boolean ModifyItem(SParam Param, Int32 Index)
		{
			if (Index >= m_ParamList.Count || Index < 0) return false;
			SParam p = (SParam)m_ParamList[Index];
			m_ParamList[Index] = Param;
			return true;
		}

		/// <summary>
		///  根据下标修改参数(5个参数)
		/// </summary>
		/// <param name="ParamName">参数名</param>
		/// <param name="ParamValue">参数值</param>
		/// <param name="ParamType">参数类型</param>
		/// <param name="ParamLength">参数字段长度</param>
		/// <param name="Index">修改的参数下标</param>
		public Boolean ModifyItem(string ParamName,object ParamValue, string ParamType, string ParamLength, Int32 Index)
		{
			SParam param = new SParam();
			param.ParamLength = ParamLength;
			param.ParamName = ParamName;
			param.ParamType = ParamType;
			param.ParamValue = ParamValue;
			return ModifyItem(param, Index);
		}

		/// <summary>
		/// 根据下标删除一个参数
		/// </summary>
		/// <param name="index">下标</param>
		/// <returns>是否成功删除</returns>
		public Boolean DeleteItem(Int32 index)
		{
			if (index >= m_ParamNum || index < 0) return false;
			m_ParamList.RemoveAt(index);
			m_ParamNum--;
			return true;
		}

		/// <summary>
		/// 根据参数名删除参数
		/// </summary>
		/// <param name="ParamName">参数名</param>
		public Boolean DeleteItem(string ParamName)
		{
			Int32 index;
			index = FindIndex(ParamName);
			return DeleteItem(index);
		}

		/// <summary>
		///  根据下标取参数
		/// </summary>
		/// <param name="Index">下标</param>
		/// <param name="Param">参数结构包</param>
		public Boolean GetItemByIndex(Int32 Index, ref SParam Param)
		{
			if (Index >= m_ParamNum || Index < 0) return false;
			Param = (SParam)m_ParamList[Index];
			return true;
		}


		/// <summary>
		/// 根据参数名查找
		/// </summary>
		/// <param name="ParamName">参数名</param>
		public Int32 FindIndex(string ParamName)
		{
			for (int i=0;i < m_ParamNum;i++)
			{
				if (this[i].ParamName.ToUpper() == ParamName.ToUpper()) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// 根据参数名查找
		/// </summary>
		public SParam this[string ParamName]
		{
			get 
			{
				Int32 index = FindIndex(ParamName);
				return (SParam)m_ParamList[index];
			}
			set
			{
				int index = FindIndex(ParamName);
				if (index < m_ParamNum && index >= 0) ModifyItem(value,index);
			}
		}

		/// <summary>
		/// 根据下标查找参数
		/// </summary>
		public SParam this[int index]
		{
			get 
			{
				return (SParam)m_ParamList[index];
			}
			set
			{
				if (index < m_ParamNum && index >= 0) ModifyItem(value,index);
			}
		}
	}
}
