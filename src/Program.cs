using System;
using System.Windows.Forms;

namespace Obvotia
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form());
        }
    }
}
