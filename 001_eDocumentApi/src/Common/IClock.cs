using System;

namespace eDocument.Api.Common
{
    public interface IClock
    {
        DateTime Now { get; }
    }

    public class DefaultClock : IClock
    {
        public DateTime Now => DateTime.Now;
    }
}
