// The support files' part of the host installation stand-in: the default line type, hatch
// pattern and command alias files of both releases (the older one with the user's additions and
// changes), the user's own line type and hatch pattern files, the favorite materials library,
// templates, shapes and plot files of the older release.
using System.IO;

namespace HostInstall
{
    public partial class HostLayout
    {
        /// <summary>A line type the user added to the older release's default file.</summary>
        public const string UserLineType = "MYDASH";
        /// <summary>A hatch pattern the user added to the older release's default file.</summary>
        public const string UserHatchPattern = "MYBRICK";
        /// <summary>A command alias the user added to the older release's default file.</summary>
        public const string UserAlias = "ZZ";

        partial void AddSupportFiles()
        {
            foreach (Release r in new[] { Older, Newer })
            {
                bool older = r == Older;
                string support = Path.Combine(r.RoamingDir, "Support");
                // DASHED is in both files, with other text in the older one: the newer text stays.
                string lin = ";; Line types\n*DASHED,Dashed " + (older ? "(old)" : "__ __ __") + "\nA," + (older ? ".6,-.3" : ".5,-.25") + "\n"
                    + "*CENTER,Center ____ _ ____\nA,1.25,-.25,.25,-.25\n"
                    + (older ? ";; mine\n*" + UserLineType + ",My dashes -- --\nA,.75,-.125\n" : "");
                WriteFile(Path.Combine(support, "acad.lin"), lin);
                WriteFile(Path.Combine(support, "acadiso.lin"), lin.Replace(".25", "6.35"));
                string pat = ";; Hatch patterns\n*ANSI31, ANSI Iron" + (older ? " (old)" : "") + "\n45, 0,0, 0,.125\n"
                    + "*SOLID, Solid fill\n45, 0,0, 0,.125\n"
                    + (older ? "*" + UserHatchPattern + ", My bricks\n0, 0,0, 0,.25\n90, 0,0, .25,.25, .25,-.25\n" : "");
                WriteFile(Path.Combine(support, "acad.pat"), pat);
                WriteFile(Path.Combine(support, "acadiso.pat"), pat.Replace(".125", "3.175"));
                // C is in both files, mapped to another command in the older one.
                WriteFile(Path.Combine(support, "acad.pgp"),
                    "; Command aliases\nNOTEPAD,  START NOTEPAD, 1,*File to edit: ,\n"
                    + "A,        *ARC\nC,        *" + (older ? "COPY" : "CIRCLE") + "\nL,        *LINE\n"
                    + (older ? UserAlias + ",       *ZOOM\n" : ""));
            }

            string olderSupport = Path.Combine(Older.RoamingDir, "Support");
            WriteFile(Path.Combine(olderSupport, "myline.lin"), "*MYLINE,My line __ . __\nA,.5,-.25,0,-.25\n");
            WriteFile(Path.Combine(olderSupport, "myhatch.pat"), "*MYHATCH, My hatch\n0, 0,0, 0,.5\n");
            WriteFile(Path.Combine(olderSupport, "myshape.shx"), "shape\n");
            WriteFile(Path.Combine(olderSupport, "Materials", "MyFavMatLib.adsklib"), "<Library Name=\"My favorites\"><Material Name=\"Brushed steel\" /></Library>\n");
            WriteFile(Path.Combine(Older.LocalDir, "Template", "mine.dwt"), "template\n");
            WriteFile(Path.Combine(Older.LocalDir, "Template", "Sheets", "sheet.dwt"), "sheet template\n");
            string plotters = Path.Combine(Older.RoamingDir, "Plotters");
            WriteFile(Path.Combine(plotters, "MyPlotter.pc3"), "plotter configuration\n");
            WriteFile(Path.Combine(plotters, "PMP Files", "MyPlotter.pmp"), "plotter model parameters\n");
            WriteFile(Path.Combine(plotters, "Plot Styles", "mine.stb"), "named plot style\n");
            WriteFile(Path.Combine(plotters, "Plot Styles", "mine.ctb"), "color plot style\n");
        }
    }
}
