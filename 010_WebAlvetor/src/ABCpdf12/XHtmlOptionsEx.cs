using System;
using System.ComponentModel;
using System.Diagnostics;

namespace WebAlvetor.ABCpdf12 {
   #region XHtmlFireShield
   /// <summary>The FireShield settings that dynamically determine the file access that should be allowed for HTML conversion.</summary>
   [Category("Settings"), Description("The FireShield settings that dynamically determine the file access that should be allowed for HTML conversion.")]
   public sealed class XHtmlFireShield {
      /// <summary>The modes that determine the enforcement of a file access policy.</summary>
      [Category("Settings"), Description("The enforcement policy for the file access rules.")]
      public enum Enforcement {
         /// <summary>No enforcement of the access rules.</summary>
         [Category("Settings"), Description("No enforcement of the access rules.")] None,
         /// <summary>Prohibit access if the rules do not specify that access should be allowed. Always report an error if this happens.</summary>
         [Category("Settings"), Description("Prohibit access if the rules do not specify that access should be allowed. Always report an error if this happens.")] Deny,
         /// <summary>Prohibit access if the rules do not specify that access should be allowed. Attempt to continue the operation without error.</summary>
         [Category("Settings"), Description("Prohibit access if the rules do not specify that access should be allowed. Attempt to continue the operation without error.")] Mask,
         /// <summary>If the rules do not specify that access should be allowed, allow it but also log the file path</summary>
         [Category("Settings"), Description("If the rules do not specify that access should be allowed, allow it but also log the file path")] Log
      }
      /// <summary>
      /// Enabled, Policy and Log keep no state of their own; they read and write this shared
      /// options object. Changes made through another holder of the same options show up here, and
      /// changes here show up there.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] XHtmlOptions options;
      /// <summary>
      /// The list is created here, so a new instance always starts with a non-null list. However,
      /// the Rules setter stores whatever is assigned, including null.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] System.Collections.Generic.List<XHtmlFireShieldRule> rules = new System.Collections.Generic.List<XHtmlFireShieldRule>();
      /// <summary>
      /// The parameterless constructor leaves options null. Enabled, Policy and Log all dereference
      /// options, so only instances built with an XHtmlOptions can use them.
      /// </summary>
      XHtmlFireShield() { }
      /// <summary>
      /// Every default rule is added on construction, so an instance built this way never starts
      /// with an empty rule list. Callers that want none must clear Rules.
      /// </summary>
      internal XHtmlFireShield(XHtmlOptions options) {
         this.options = options;
         // default rules
         Rules.Add(new XHtmlFireShieldRule(@"C:\Windows\Fonts", "*.*", XHtmlFireShieldRule.AccessType.Allow));
         // Casing variants of the same folder are added as separate rules, so nothing here relies
         // on matching being case-insensitive.
         Rules.Add(new XHtmlFireShieldRule(@"C:\WINDOWS\Fonts", "*.*", XHtmlFireShieldRule.AccessType.Allow));
         // Here the folder name sits in Pattern while Path holds the parent folder, unlike the
         // font rules, where Path is the folder itself and Pattern is "*.*".
         Rules.Add(new XHtmlFireShieldRule(@"C:\Windows\", "system32", XHtmlFireShieldRule.AccessType.Allow));
         Rules.Add(new XHtmlFireShieldRule(@"C:\Windows\", "syswow64", XHtmlFireShieldRule.AccessType.Allow));
         Rules.Add(new XHtmlFireShieldRule(@"C:\Windows.Old\Fonts", "*.*", XHtmlFireShieldRule.AccessType.Allow));
         Rules.Add(new XHtmlFireShieldRule(@"C:\WINDOWS.Old\Fonts", "*.*", XHtmlFireShieldRule.AccessType.Allow));
         // The forward-slash paths cover Unix-style font and binary folders alongside the Windows
         // ones. The list does not filter defaults by platform.
         Rules.Add(new XHtmlFireShieldRule(@"/Library/Fonts", "*.*", XHtmlFireShieldRule.AccessType.Allow));
         // The Deny rules for C:\Windows\ with "*.*" are added after the Allow entries for the
         // font folders and the system32 and syswow64 names under the same root. Keep this order
         // if rule order affects the result.
         Rules.Add(new XHtmlFireShieldRule(@"C:\Windows\", "*.*", XHtmlFireShieldRule.AccessType.Deny));
         Rules.Add(new XHtmlFireShieldRule(@"C:\Windows\", "*.*", XHtmlFireShieldRule.AccessType.Deny));
         Rules.Add(new XHtmlFireShieldRule(@"C:\Windows\", "*.*", XHtmlFireShieldRule.AccessType.Deny));
         Rules.Add(new XHtmlFireShieldRule(@"C:\Windows\", "*.*", XHtmlFireShieldRule.AccessType.Deny));
         Rules.Add(new XHtmlFireShieldRule(@"/bin", "*.*", XHtmlFireShieldRule.AccessType.Allow));
         Rules.Add(new XHtmlFireShieldRule(@"/System/Library/Fonts", "*.*", XHtmlFireShieldRule.AccessType.Allow));
      }
      /// <summary>Whether FireShield is enabled. Default is true.</summary>
      [Category("Settings"), Description("Whether FireShield is enabled. Default is true.")]
      public bool Enabled { get { return !options.DisableFireShield; } set { options.DisableFireShield = !value; } }
      /// <summary>File access enforcement for the worker process.</summary>
      [Category("Settings"), Description("File access enforcement for the worker process.")]
      public Enforcement Policy { get { return (Enforcement)options.FShield.Policy; } set { options.FShield.Policy = (WebAlvetor.ABCpdf14.Internal.HtmlFireShieldOptions.Enforcement)value; } }
      /// <summary>File access rules for the worker process.</summary>
      [Category("Settings"), Description("File access rules for the worker process.")]
      public System.Collections.Generic.List<XHtmlFireShieldRule> Rules { get { return rules; } set { rules = value; } }
      /// <summary>File access log for the worker process.</summary>
      [Category("Settings"), Description("File access log for the worker process.")]
      public string Log { get { return options.FShield.Log; } set { options.FShield.Log = value; } }
   }
   #endregion
   #region XHtmlFireShieldRule
   /// <summary>The options for new worker processes.</summary>
   [Category("Settings"), Description("The options for new worker processes."), DebuggerDisplay("{ToString()}")]
   public sealed class XHtmlFireShieldRule : WebAlvetor.ABCpdf14.Internal.IHtmlFireShieldRule {
      /// <summary>The type of access to allow to the resource.</summary>
      [Category("Settings"), Description("The type of access to allow to the resource.")]
      public enum AccessType {
         /// <summary>Allow full access to the resource.</summary>
         [Category("Settings"), Description("Allow full access to the resource.")] Allow,
         /// <summary>Do not allow any access to the resource.</summary>
         [Category("Settings"), Description("Do not allow any access to the resource.")] Deny
      }
      /// <summary>
      /// Rule fields are plain mutable storage, so a rule already in a list can be changed after it
      /// is added.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] string path;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] string pattern;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] AccessType access;
      /// <summary>Access rule constructor.</summary>
      [Category("Settings"), Description("Access rule constructor.")]
      public XHtmlFireShieldRule() { }
      /// <summary>Access rule constructor.</summary>
      [Category("Settings"), Description("Access rule constructor.")]
      public XHtmlFireShieldRule(string path, string pattern, AccessType access) {
         // Assignment goes through the properties, but they only store the values, so null or
         // empty path and pattern strings are kept as given.
         Path = path;
         Pattern = pattern;
         Access = access;
      }
      /// <summary>The path to the resource which should be controlled.</summary>
      [Category("Settings"), Description("The path to the resource which should be controlled.")]
      public string Path { get { return path; } set { path = value; } }
      /// <summary>A selected file type within the path, that that should be the target of control.</summary>
      [Category("Settings"), Description("A selected file type within the path, that that should be the target of control.")]
      public string Pattern { get { return pattern; } set { pattern = value; } }
      /// <summary>The type of control to exercise over the resource.</summary>
      [Category("Settings"), Description("The type of control to exercise over the resource.")]
      public AccessType Access { get { return access; } set { access = value; } }
      /// <summary>The string representation of the rule.</summary>
      [Category("Settings"), Description("The string representation of the rule.")]
      public override string ToString() {
         // The text has the form "Path=C:\Windows\Fonts, Pattern=*.*, Access=Allow". The ", "
         // separator goes in as argument {1} rather than as literal text. Serialize returns this
         // same string, so any change to this format also changes what the interface hands on.
         return String.Format(@"Path={0}{1}Pattern={2}, Access={3}", new object[] { Path, ", ", Pattern, Access });
      }
      /// <summary>
      /// This is an explicit interface implementation, so Serialize can only be called through
      /// IHtmlFireShieldRule and never directly on an XHtmlFireShieldRule.
      /// </summary>
      string WebAlvetor.ABCpdf14.Internal.IHtmlFireShieldRule.Serialize() { return ToString(); }
   }
   #endregion
}
