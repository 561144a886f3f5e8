using System;
using System.Collections;

namespace QUALARA.Components.Database{
	/// <summary>
	/// 传递参数包（传递insert或update需要的参数）
	/// </summary>
	public class CFieldsPack{
		
		private int m_FieldNum;			//传递的字段数
		private Int32 m_KeyNum;			//主键个数，如果是时间戳字段亦算主键
		private ArrayList m_FieldList;	//一组字段类型

		/// <summary>
		/// 传递参数包构造函数
		/// </summary>
		public CFieldsPack()
		{
			m_FieldNum = 0;
			m_KeyNum = 0;
			m_FieldList = new ArrayList();
		}

		/// <summary>
		/// 取得字段个数
		/// </summary>
		public Int32 GetFieldNum()
		{
			return m_FieldNum;
		}

		/// <summary>
		/// 取得主键字段的个数
		/// </summary>
		public Int32 GetKeyNum()
		{
			return m_KeyNum;
		}

		/// <summary>
		/// 计算主键个数
		/// </summary>
		public void CalcKeyNum()
		{
			SField field;
			Int32 i,j=0;
			for(i=0;i<m_FieldList.Count;i++)
			{
				field = (SField)m_FieldList[i];
				if(field.FieldKey) j++;
			}
			m_KeyNum = j;
		}

		/// <summary>
		/// 添加新字段
		/// </summary>
		/// <param name="Field">字段结构</param>
		/// <returns>已添加新字段的总个数</returns>
		public Int32 AddNewItem(SField Field)
		{
			if(Field.FieldKey) m_KeyNum++;
			m_FieldList.Add(Field);
			m_FieldNum++;
			return m_FieldList.Count;
		}

		/// <summary>
		/// 添加新字段(4个参数)
		/// </summary>
		/// <param name="FieldName">字段名</param>
		/// <param name="FieldValue">字段值</param>
		/// <param name="FieldType">字段类型</param>
		/// <param name="FieldKey">是否是主键</param>
		public Int32 AddNewItem(string FieldName,object FieldValue, string FieldType, bool FieldKey)
		{
			SField field = new SField();
			field.FieldKey = FieldKey;
			field.FieldName = FieldName;
			field.FieldType = FieldType;
			field.FieldValue = FieldValue;
			return this.AddNewItem(field);
		}

		/// <summary>
		/// 添加新字段(2个参数)
		/// </summary>
		/// <param name="FieldName">字段名</param>
		/// <param name="FieldValue">字段值</param>
		public Int32 AddNewItem(string FieldName,object FieldValue)
		{
			SField field = new SField();
			field.FieldName = FieldName;
			field.FieldValue = FieldValue;
			return this.AddNewItem(field);
		}

		/// <summary>
		/// 根据下标修改字段
		/// </summary>
		/// <param name="Field">字段结构</param>
		/// <param name="Index">下标</param>
		/// <returns>是否修改成功</returns>
		public Boolean ModifyItem(SField Field, Int32 Index)
		{
			if (Index >= m_FieldList.Count || Index < 0) return false;
			SField f = (SField)m_FieldList[Index];
			if (f.FieldKey  && !Field.FieldKey) m_KeyNum--;
			if(!f.FieldKey  && Field.FieldKey) m_KeyNum++;
			m_FieldList[Index] = Field;
			return true;;
		}

		/// <summary>
		///  根据字段名修改字段处理
		/// </summary>
		/// <param name="FieldName">字段名</param>
		/// <param name="FieldValue">字段新值</param>
		public Boolean ModifyItem(string FieldName, object FieldValue)
		{
			int cindex = FindIndex(FieldName);
			if (cindex < 0) return false;
			SField c = (SField) m_FieldList[cindex];
			c.FieldValue = FieldValue;
			m_FieldList[cindex] = c;
			return true;
		}
        /// <summary>
        /// 根据下标修改字段处理
        /// </summary>
        /// <param name="FieldName">字段名</param>
        /// <param name="FieldValue">字段新值</param>
        /// <param name="FieldType">字段类型</param>
        /// <param name="FieldKey">是否是主键</param>
        /// <param name="Index">下标</param>
        public Boolean ModifyItem(string FieldName, object FieldValue, string FieldType, bool FieldKey, Int32 Index)
        {
            SField field = new SField();
            field.FieldKey = FieldKey;
            field.FieldName = FieldName;
            field.FieldType = FieldType;
            field.FieldValue = FieldValue;
            return this.ModifyItem(field, Index);
        }
		
		/// <summary>
		/// 根据下标删除字段
		/// </summary>
		/// <param name="index">下标</param>
		public Boolean DeleteItem(Int32 index)
		{
			if (index >= m_FieldNum || index < 0) return false;
			m_FieldList.RemoveAt(index);
			m_FieldNum--;
			CalcKeyNum();
			return true;
		}

		/// <summary>
		/// 根据字段名删除字段
		/// </summary>
		/// <param name="FieldName">字段名</param>
		public Boolean DeleteItem(string FieldName)
		{
			Int32 index = FindIndex(FieldName);
			return DeleteItem(index);
		}

		/// <summary>
		///  根据下标取字段
		/// </summary>
		/// <param name="Index">下标</param>
		/// <param name="Field">字段结构包</param>
		public Boolean GetItemByIndex(Int32 Index, ref SField Field)
		{
			if (Index >= m_FieldNum || Index < 0) return false;
			Field = (SField)m_FieldList[Index];
			return true;
		}


		/// <summary>
		/// 根据字名查找
		/// </summary>
		/// <param name="FieldName">字段名</param>
		public Int32 FindIndex(string FieldName)
		{
			for (int i=0;i < m_FieldNum;i++)
			{
				if (this[i].FieldName.ToUpper() == FieldName.ToUpper()) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// 根据字名查找
		/// </summary>
		public SField this[string FieldName]
		{
			get 
			{
				Int32 index = FindIndex(FieldName);
				return (SField)m_FieldList[index];
			}
			set
			{
				int index = FindIndex(FieldName);
				if (index < m_FieldNum && index >= 0) ModifyItem(value,index);
			}
		}

		/// <summary>
		/// 根据下标查找字段
		/// </summary>
		public SField this[int index]
		{
			get 
			{
				return (SField)m_FieldList[index];
			}
			set
			{
				if (index < m_FieldNum && index >= 0) ModifyItem(value,index);
			}
		}
	}
}
