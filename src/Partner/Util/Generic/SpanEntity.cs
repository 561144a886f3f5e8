namespace Partner.Util.Generic
{
    /// <summary>
    /// Partner.Util.Generic.SpanEntity
    /// 范围实体（如时间段），包含起始值与结束值
    /// </summary>
    /// <typeparam name="T">泛型参数</typeparam>
    public class SpanEntity<T>
    {
        private T _Begin;
        private T _End;

        /// <summary>
        /// 起始值
        /// </summary>
        public T Begin
        {
            get { return _Begin; }
            set { _Begin = value; }
        }

        /// <summary>
        /// 结束值
        /// </summary>
        public T End
        {
            get { return _End; }
            set { _End = value; }
        }
    }
}
