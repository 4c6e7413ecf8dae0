/*
 * Shows the user's assignments as a checkable tree and turns the checked nodes into "id|type"
 * strings. LoadAssignmentList fetches the current user's list from VoiceApi, adds one node per
 * item and re-checks the nodes named by a saved list of those strings. SetSelectedAssignments
 * reads the check marks back into SelectedAssignments, and GetAssignments hands that array out as
 * an ArrayList. This is the same format LoadSelectedAssignments parses, so a saved selection can
 * be fed back in on the next load. Reset empties SelectedAssignments and unchecks top-level nodes
 * and their direct children.
 */
using System;
using LandaRen.TraceVoice.Lib.ServiceObjects;
using LandaRen.TraceVoice.Lib.Utilities;
namespace Trace.VoiceOnDemand.Windows.Controls
{
    using System.Collections;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using Trace.VoiceOnDemand.Windows.AppCode;

    /// <summary>
    /// The assignments control.
    /// </summary>
    public partial class Assignments : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Assignments"/> class.
        /// </summary>
        public Assignments()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets the selected assignments.
        /// </summary>
        public string[] SelectedAssignments { get; private set; }

        /// <summary>
        /// The get assignments.
        /// </summary>
        /// <returns>
        /// The <see cref="ArrayList"/> of selected assignments.
        /// </returns>
        public ArrayList GetAssignments()
        {
            // SelectedAssignments is null until SetSelectedAssignments finds at least one checked
            // node, and again after Reset.
            if (this.SelectedAssignments == null)
            {
                // Callers get an empty list rather than null, so they can enumerate the result
                // without a check.
                return new ArrayList();
            }

            // The ArrayList gets the array's elements, so adding to or removing from it leaves
            // SelectedAssignments as it was.
            return new ArrayList(SelectedAssignments);
        }

        /// <summary>
        /// The reset.
        /// </summary>
        public void Reset()
        {
            this.SelectedAssignments = null;

            // Only top-level nodes and their direct children are visited; deeper levels are left
            // as they are.
            if (this.assignmentList != null)
            {
                foreach (TreeNode node in this.assignmentList.Nodes)
                {
                    if (node.Checked)
                    {
                        node.Checked = false;
                    }

                    foreach (TreeNode childNode in node.Nodes)
                    {
                        if (childNode.Checked)
                        {
                            childNode.Checked = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The load assignment list.
        /// </summary>
        /// <param name="assignments">
        /// The assignments.
        /// </param>
        public async Task LoadAssignmentList(ArrayList assignments)
        {
            this.assignmentList.Nodes.Clear();
            // The service reply is decrypted and then deserialized, and the result is cast to
            // NotificationResponse. The request is keyed on the signed-in user's UserID and
            // HomeTeam.
            var results = (NotificationResponse)Encryption.DeserializeObject(Encryption.Decrypt(await VoiceApi.Instance.GetAssignmentsListAsync(GlobalVar.Instance.CurrentTraceUser.UserID, GlobalVar.Instance.CurrentTraceUser.HomeTeam)));

            var normal = GlobalVar.Instance.GetFont("opensans", 8);
            var bold = GlobalVar.Instance.GetFont("opensans_bold", 8);

            this.assignmentList.Nodes.Clear();
            
            foreach (NotificationItem item in results.NotificationsList)
            {
                var node = this.assignmentList.Nodes.Add(item.ItemName);
                node.Tag = item;
                // Items with a SecGroupID are shown in bold and the rest in the normal font,
                // matching the "S" and "R" split used when encoding selections.
                node.NodeFont = string.IsNullOrEmpty(item.SecGroupID) ? normal : bold;
            }

            // This must come after the nodes are added, because it can only check nodes that
            // already exist.
            this.LoadSelectedAssignments(assignments);
        }

        public void EnsureAssignmentItemDisplaysCorrectly()
        {
            foreach (TreeNode node in this.assignmentList.Nodes)
            {
                // Appending an empty string leaves each label as it was; only the act of setting
                // Text on every node is wanted here.
                node.Text += string.Empty;
            }
            
        }

        /// <summary>
        /// The load selected assignments.
        /// </summary>
        /// <param name="assignments">
        /// The assignments.
        /// </param>
        private void LoadSelectedAssignments(ArrayList assignments)
        {
            if (assignments == null)
            {
                return;
            }

            foreach (string assignment in assignments)
            {
                // Each entry must look like "id|type": for "12|S", id is "12" and type is "S". A
                // type other than "S" or "R" matches no node.
                var splits = assignment.Split(new[] { "|" }, StringSplitOptions.None);
                var id = splits[0];
                var type = splits[1];

                foreach (TreeNode node in this.assignmentList.Nodes)
                {
                    var notificationItem = (NotificationItem)node.Tag;

                    switch (type)
                    {
                        case "S":
                            // Group entries match on SecGroupID and user entries on UserID, by
                            // exact string equality. Several nodes can be checked by one entry,
                            // and checks are only ever added here, never removed.
                            if (notificationItem.SecGroupID == id)
                            {
                                node.Checked = true;
                            }

                            break;
                        case "R":
                            if (notificationItem.UserID == id)
                            {
                                node.Checked = true;
                            }

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The set selected assignments.
        /// </summary>
        public void SetSelectedAssignments()
        {
            var assignments = new System.Collections.Generic.List<NotificationItem>();

            for (var i = 0; i < this.assignmentList.Nodes.Count; i++)
            {
                var node = this.assignmentList.Nodes[i];

                // Checked nodes are collected parent first, then its checked children, so the
                // output keeps tree order.
                if (node.Checked)
                {
                    var notificationItem = (NotificationItem)node.Tag;
                    assignments.Add(notificationItem);
                }
                for (var k = 0; k < node.Nodes.Count; k++)
                {
                    var childNode = node.Nodes[k];
                    if (childNode.Checked)
                    {
                        var notificationItem = (NotificationItem)childNode.Tag;
                        assignments.Add(notificationItem);
                    }
                }
            }

            // With nothing checked, SelectedAssignments is set to null, as Reset does.
            this.SelectedAssignments = null;
            if (assignments.Count > 0)
            {
                var index = 0;
                var items = new string[assignments.Count];
                foreach (var assignment in assignments)
                {
                    string item;
                    // A non-empty SecGroupID wins over UserID: SecGroupID "7" gives "7|S", while
                    // an empty SecGroupID with UserID "42" gives "42|R".
                    if (!string.IsNullOrEmpty(assignment.SecGroupID))
                    {
                        item = assignment.SecGroupID + "|S";
                    }
                    else
                    {
                        item = assignment.UserID + "|R";
                    }

                    items[index] = item;
                    index++;
                }

                this.SelectedAssignments = items;
            }
        }
    }
}
