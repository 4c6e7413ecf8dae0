/*
 * Row read by SecureFormDataAccess.GetByCloudId; Dapper fills these properties by column name.
 */
namespace Trace.Common.Queues
{
    public class SecureFormItem
    {
        public int SecureFormID { get; set; }
        public string RequestingUserID { get; set; }
        public int CloudSecureFormID { get; set; }
    }
}
