/*
 * Wraps one log4net logger named "WebLogger" behind static methods. Before logging, every method
 * checks whether Info level is enabled; if it is not, the method loads the "log4net" section from
 * application configuration and applies it. Configuration therefore happens lazily on first use,
 * and again on every call for as long as Info stays disabled.
 */
namespace SpusInfo
{
    /// <summary>
    /// 填充记录日志的相关信息
    /// </summary>
    public class Log4NetInfo
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("WebLogger");

        public Log4NetInfo()
        {

        }

        /// <summary>
        /// 加载log4net的相关配置
        /// </summary>
        private static void SetConfig()
        {
            object setting = System.Configuration.ConfigurationManager.GetSection("log4net");
            log4net.Config.XmlConfigurator.Configure(setting as System.Xml.XmlElement);
        }

        /// <summary>
        /// 记录日志信息
        /// </summary>
        public static void LogInfo(string Message)
        {
            if (!Log4NetInfo.log.IsInfoEnabled)
            {
                SetConfig();
            }
            Log4NetInfo.log.Info(Message);
        }

        /// <summary>
        /// 记录异常信息
        /// </summary>
        public static void LogInfo(string Message, System.Exception ex)
        {
            if (!Log4NetInfo.log.IsInfoEnabled)
            {
                SetConfig();
            }
            Log4NetInfo.log.Info(Message, ex);
        }

        /// <summary>
        /// 记录错误信息
        /// </summary>
        public static void ErrorInfo(string Message)
        {
            if (!Log4NetInfo.log.IsInfoEnabled)
            {
                SetConfig();
            }
            Log4NetInfo.log.Error(Message);
        }

        /// <summary>
        /// 记录调试信息
        /// </summary>
        public static void DebugInfo(string Message)
        {
            // Debug and Error calls also gate on IsInfoEnabled rather than their own level. After
            // configuration, log4net still filters this message by its configured Debug level.
            if (!Log4NetInfo.log.IsInfoEnabled)
            {
                SetConfig();
            }
            Log4NetInfo.log.Debug(Message);
        }
    }
}
