using System;
using System.Collections.Generic;
using System.Linq;
using Trace.Common.Patients.Models;
using Trace.Common.Patients.Rules;
using Xunit;

namespace Trace.Common.Tests
{
    public class PatientRulesTests
    {
        /// <summary>
        /// Trace rules: a "Surgery" visit type (field 10) makes the surgeon (11) required and fills
        /// the ward (12); a stat order (13 = "STAT") needs at least one of fields 14 and 15.
        /// </summary>
        private const string RulesJson = @"{ ""applications"": [ { ""name"": ""Trace"",
  ""rules"": [ { ""trigger"": { ""id"": ""10"", ""keywords"": [ ""Surgery"" ] },
                 ""actions"": [ { ""id"": ""11"", ""required"": true }, { ""id"": ""12"", ""fill"": ""OR"" } ] } ],
  ""validations"": [ { ""trigger"": { ""id"": ""13"", ""keywords"": [ ""STAT"" ] }, ""allMustValidate"": false,
                       ""fieldNamesToValidate"": [ ""14"", ""15"", ""16"" ], ""errorMessage"": ""Stat orders need a reason"" } ] } ] }";

        private static List<PatientField> Fields(string visitType, string order, string reason = "") => new List<PatientField>
        {
            new PatientField(10, "Visit type", visitType, false),
            new PatientField(11, "Surgeon", "", false),
            new PatientField(12, "Ward", "", false),
            new PatientField(13, "Order", order, false),
            new PatientField(14, "Reason", reason, false),
            new PatientField(15, "Note", "", false),
        };

        [Fact]
        public void TriggerKeywordMakesFieldsRequiredAndFillsThem()
        {
            var processor = new RuleProcessor(RulesJson);

            var fields = processor.ProcessRequirementRules(Fields("Surgery", ""));
            Assert.True(fields.Single(f => f.FieldId == 11).IsNowRequired);
            Assert.Equal("OR", fields.Single(f => f.FieldId == 12).FieldValue);

            // Once the trigger no longer holds the requirement is lifted, the filled value stays.
            fields = processor.ProcessRequirementRules(fields.Select(f => f.FieldId == 10 ? new PatientField(10, "Visit type", "Clinic", false) : f).ToList());
            Assert.False(fields.Single(f => f.FieldId == 11).IsNowRequired);
            Assert.Equal("OR", fields.Single(f => f.FieldId == 12).FieldValue);
        }

        [Fact]
        public void AnUnmetTriggerLeavesAFieldRequiredOnItsOwnRequired()
        {
            var fields = Fields("", "");
            fields[1] = new PatientField(11, "Surgeon", "", true);

            fields = new RuleProcessor(RulesJson).ProcessRequirementRules(fields);
            Assert.True(fields.Single(f => f.FieldId == 11).IsNowRequired);
        }

        [Fact]
        public void ValidationReportsMissingValuesAndAbsentFields()
        {
            var processor = new RuleProcessor(RulesJson);

            Assert.Equal(new[] { "Stat orders need a reason" }, processor.ProcessValidation(Fields("", "STAT")));
            Assert.Empty(processor.ProcessValidation(Fields("", "STAT", "Chest pain")));
            Assert.Empty(processor.ProcessValidation(Fields("", "Routine")));
            // Field 16 is listed but the patient has no such field.
            Assert.Equal(1, processor.MissingFieldCount);
            // Rules of another application do not apply.
            Assert.Empty(processor.ProcessValidation(Fields("", "STAT"), "tracker"));
        }

        [Fact]
        public void ValidationWithoutFieldListReportsNothing()
        {
            var processor = new RuleProcessor(@"{ ""applications"": [ { ""name"": ""Trace"",
  ""validations"": [ { ""trigger"": { ""id"": ""13"", ""keywords"": [ ""STAT"" ] }, ""errorMessage"": ""Stat orders need a reason"" } ] } ] }");

            Assert.Empty(processor.ProcessValidation(Fields("", "STAT")));
        }

        [Fact]
        public void EqualPatientItemsAreOneHashSetEntry()
        {
            PatientItem Item(int visitId) => new PatientItem { VisitID = visitId, LastName = "Roe", FirstName = "Jane", AccountNumber = "A100",
                MedicalRecordNumber = "M200", Dob = new DateTime(1980, 5, 1), Payer = "Medicare", InsuranceID = "I300" };

            var items = new HashSet<PatientItem> { Item(1), Item(2) };

            Assert.Single(items);
            Assert.Contains(Item(3), items);
        }
    }
}
