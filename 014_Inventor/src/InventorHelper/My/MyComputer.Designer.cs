namespace InventorHelper.My {
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    
    
    /// <summary>
    /// 通过 MyComputer 类能访问一些与运行此应用程序的计算机相关的控件。
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "10.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal class MyComputer : Microsoft.VisualBasic.Devices.Computer {
        [global::System.Diagnostics.DebuggerHiddenAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        public MyComputer() {
        }
    }
}
