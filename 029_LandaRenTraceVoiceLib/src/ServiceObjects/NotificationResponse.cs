namespace LandaRen.TraceVoice.Lib.ServiceObjects
{
    using System;
    using System.Collections;

    [Serializable]
    public class NotificationResponse
    {
        /// <summary>
        /// Untyped list that starts empty. Callers must cast each element when reading it.
        /// </summary>
        public ArrayList NotificationsList { get; set; } = new ArrayList();
    }
}
