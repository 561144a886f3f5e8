namespace InformTool.Cache
{
    /// <summary>
    /// 静态变量
    /// </summary>
    public class StaticVar
    {
        /// <summary>
        /// 编辑器内容样式
        /// </summary>
        public static string EditorCss = "<style>.jqea_div p{ margin-top: 0.6em; margin-bottom: 0.6em; }\r\n.jqea_div ol{margin-top:0.5em;margin-bottom:0;margin-left:2.1em;padding-left:0em;margin-right:2.1em;}\r\n.jqea_div ul{margin-top:0.6em;margin-bottom:0;list-style-type:disc;margin-left:1.5em;padding-left:0em;margin-right:1.5em;}\r\n.jqea_div li{margin-bottom:0.7em;clear:both;}\r\n.jqea_div dd{margin-bottom:0;margin-left:1.5em;}\r\n.jqea_div dt{margin-top:1em;}\r\n.jqea_div pre{margin-top:0.5em;margin-bottom:0.5em;}\r\n.jqea_div code{font-family:宋体,Verdana, Arial, Helvetica, sans-serif;font-size:1.1em;}\r\n.jqea_div BLOCKQUOTE{margin-top:.5em;margin-bottom:0;margin-left:24px;margin-right:0;}</style>";
    }
}
