/*
 * Runs FormMain as the application's main window on an STA thread.
 */
using System.Windows.Forms;

namespace BelreLio
{
  internal static class Program
  {
    [STAThread]
    private static void Main()
    {
      Application.Run(new FormMain());
    }
  }
}
