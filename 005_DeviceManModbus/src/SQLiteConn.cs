/*
 * Static settings shared process-wide; of these, DCATaskManager reads only DoRetryCount, which
 * picks its retry policy.
 */
namespace DeviceMan.Modbus
{
    public class SQLiteConn
    {
        public static int _PerAIRegCounts = 1;
        public static bool isAICheckUpdate = false;
        public static int AiFromPoint = 0;
        public static int AiToPoint = 0;
        
        public static bool isDICheckUpdate = false;
        public static int DiFromPoint = 0;
        public static int DiToPoint = 0;

        public static int DoRetryCount = 0;
    }
}
