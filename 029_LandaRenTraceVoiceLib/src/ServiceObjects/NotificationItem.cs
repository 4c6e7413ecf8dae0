namespace LandaRen.TraceVoice.Lib.ServiceObjects
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class NotificationItem
    {
        public string UserID { get; set; }

        public string ItemName { get; set; }

        public string SecGroupID { get; set; }

        public string HomeTeamID { get; set; }

        public string HomeTeamDescription { get; set; }

        /// <summary>
        /// Nested items of the same type. The constructor always starts this list empty, never
        /// null.
        /// </summary>
        public List<NotificationItem> GroupUsers { get; set; }

        /// <summary>
        /// Stores the five values exactly as given. No argument is checked for null or empty.
        /// </summary>
        public NotificationItem(string userId, string itemName, string secGroupId, string homeTeamId, string homeTeamDescription)
        {
            this.UserID = userId;
            this.ItemName = itemName;
            this.SecGroupID = secGroupId;
            this.HomeTeamID = homeTeamId;
            this.HomeTeamDescription = homeTeamDescription;
            this.GroupUsers = new List<NotificationItem>();
        }
    }
}
