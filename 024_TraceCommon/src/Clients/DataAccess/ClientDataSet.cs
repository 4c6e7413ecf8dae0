using System;
using System.Data;
using Trace.Common.Data;

namespace Trace.Common.Clients.DataAccess
{
    /// <summary>
    /// Typed tables of the client profile queries in ClientDataAccess.
    /// </summary>
    public static class ClientDataSet
    {
        public class UserDataTable : TypedDataTable<UserRow>
        {
            public UserDataTable() : base("User", b => new UserRow(b),
                ("FirstName", typeof(string)), ("LastName", typeof(string)), ("HomeTeam", typeof(string)), ("Active", typeof(string)))
            {
            }
        }

        public class UserRow : TypedDataRow
        {
            internal UserRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string FirstName { get => Get<string>("FirstName"); set => Set("FirstName", value); }
            public string LastName { get => Get<string>("LastName"); set => Set("LastName", value); }
            public string HomeTeam { get => Get<string>("HomeTeam"); set => Set("HomeTeam", value); }
            public string Active { get => Get<string>("Active"); set => Set("Active", value); }
            public bool IsFirstNameNull() => IsNull("FirstName");
            public bool IsLastNameNull() => IsNull("LastName");
            public bool IsHomeTeamNull() => IsNull("HomeTeam");
            public bool IsActiveNull() => IsNull("Active");
        }

        public class HDTDataDataTable : TypedDataTable<HDTDataRow>
        {
            public HDTDataDataTable() : base("HDTData", b => new HDTDataRow(b),
                ("HospitalID", typeof(string)), ("DepartmentID", typeof(string)), ("Team", typeof(string)))
            {
            }
        }

        public class HDTDataRow : TypedDataRow
        {
            internal HDTDataRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string HospitalID { get => Get<string>("HospitalID"); set => Set("HospitalID", value); }
            public string DepartmentID { get => Get<string>("DepartmentID"); set => Set("DepartmentID", value); }
            public string Team { get => Get<string>("Team"); set => Set("Team", value); }
            public bool IsHospitalIDNull() => IsNull("HospitalID");
            public bool IsDepartmentIDNull() => IsNull("DepartmentID");
            public bool IsTeamNull() => IsNull("Team");
        }

        public class CustomFieldsDataTable : TypedDataTable<CustomFieldsRow>
        {
            public CustomFieldsDataTable() : base("CustomFields", b => new CustomFieldsRow(b),
                ("FieldID", typeof(int)), ("FieldType", typeof(string)), ("FieldName", typeof(string)), ("DefaultValue", typeof(string)), ("Required", typeof(bool)))
            {
            }
        }

        public class CustomFieldsRow : TypedDataRow
        {
            internal CustomFieldsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int FieldID { get => Get<int>("FieldID"); set => Set("FieldID", value); }
            public string FieldType { get => Get<string>("FieldType"); set => Set("FieldType", value); }
            public string FieldName { get => Get<string>("FieldName"); set => Set("FieldName", value); }
            public string DefaultValue { get => Get<string>("DefaultValue"); set => Set("DefaultValue", value); }
            public bool Required { get => Get<bool>("Required"); set => Set("Required", value); }
            public bool IsFieldNameNull() => IsNull("FieldName");
            public bool IsDefaultValueNull() => IsNull("DefaultValue");
            public bool IsRequiredNull() => IsNull("Required");
        }

        public class StandardFieldsDataTable : TypedDataTable<StandardFieldsRow>
        {
            public StandardFieldsDataTable() : base("StandardFields", b => new StandardFieldsRow(b),
                ("StandardFieldID", typeof(int)), ("FieldName", typeof(string)), ("IsRequired", typeof(bool)))
            {
            }
        }

        public class StandardFieldsRow : TypedDataRow
        {
            internal StandardFieldsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int StandardFieldID { get => Get<int>("StandardFieldID"); set => Set("StandardFieldID", value); }
            public string FieldName { get => Get<string>("FieldName"); set => Set("FieldName", value); }
            public bool IsRequired { get => Get<bool>("IsRequired"); set => Set("IsRequired", value); }
            public bool IsFieldNameNull() => IsNull("FieldName");
            public bool IsIsRequiredNull() => IsNull("IsRequired");
        }

        public class FaxRecipientsDataTable : TypedDataTable<FaxRecipientsRow>
        {
            public FaxRecipientsDataTable() : base("FaxRecipients", b => new FaxRecipientsRow(b),
                ("DialID", typeof(int)), ("Description", typeof(string)), ("DestName", typeof(string)), ("PhoneNum", typeof(string)))
            {
            }
        }

        public class FaxRecipientsRow : TypedDataRow
        {
            internal FaxRecipientsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int DialID { get => Get<int>("DialID"); set => Set("DialID", value); }
            public string Description { get => Get<string>("Description"); set => Set("Description", value); }
            public string DestName { get => Get<string>("DestName"); set => Set("DestName", value); }
            public string PhoneNum { get => Get<string>("PhoneNum"); set => Set("PhoneNum", value); }
            public bool IsDescriptionNull() => IsNull("Description");
            public bool IsDestNameNull() => IsNull("DestName");
            public bool IsPhoneNumNull() => IsNull("PhoneNum");
        }
    }
}
