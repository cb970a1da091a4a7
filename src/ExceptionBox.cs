namespace Ralviro.Crm.Tools
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Tells the user what failed: the exception's message and type in a modal error box.
    /// </summary>
    public static class ExceptionBox
    {
        public static void Show(IWin32Window owner, Exception ex)
        {
            MessageBox.Show(
                owner,
                ex.Message + Environment.NewLine + Environment.NewLine + "(" + ex.GetType().FullName + ")",
                Application.ProductName,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }
    }
}
