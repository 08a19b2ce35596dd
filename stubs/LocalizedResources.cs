// Stand-in for the program's localized resources. The resource texts and pictures are not part of
// this source: each text is its own name, followed by one {0}, {1}... slot for each argument its
// callers format into it, and each picture is a blank 16x16 bitmap (missing art).
using System.Drawing;

internal static class LocalizedResources
{
    public static Bitmap BitmapResource001() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource003() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource004() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource068() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource070() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource075() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource078() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource079() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource080() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource081() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource083() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource084() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource151() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource152() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource153() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource154() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource160() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource166() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource167() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource209() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource212() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource215() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource216() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource217() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource219() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource220() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource221() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource222() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource246() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource247() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource248() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource249() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource250() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource252() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource256() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource258() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource261() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource262() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource263() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource264() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource275() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource276() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource284() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource285() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource307() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource310() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource311() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource320() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource326() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource332() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource348() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource351() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource354() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource357() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource369() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource373() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource375() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource377() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource382() { return new Bitmap(16, 16); }
    public static Bitmap BitmapResource383() { return new Bitmap(16, 16); }
    public static string StringResource005() { return "StringResource005"; }
    public static string StringResource008() { return "StringResource008 {0} {1} {2}"; }
    public static string StringResource009() { return "StringResource009"; }
    public static string StringResource010() { return "StringResource010"; }
    public static string StringResource013() { return "StringResource013"; }
    public static string StringResource031() { return "StringResource031"; }
    public static string StringResource032() { return "StringResource032"; }
    public static string StringResource033() { return "StringResource033"; }
    public static string StringResource034() { return "StringResource034"; }
    public static string StringResource035() { return "StringResource035"; }
    public static string StringResource036() { return "StringResource036"; }
    public static string StringResource037() { return "StringResource037"; }
    public static string StringResource058() { return "StringResource058"; }
    public static string StringResource059() { return "StringResource059"; }
    public static string StringResource060() { return "StringResource060"; }
    public static string StringResource061() { return "StringResource061"; }
    public static string StringResource064() { return "StringResource064"; }
    public static string StringResource076() { return "StringResource076"; }
    public static string StringResource158() { return "StringResource158"; }
    public static string StringResource159() { return "StringResource159"; }
    public static string StringResource161() { return "StringResource161"; }
    public static string StringResource162() { return "StringResource162"; }
    public static string StringResource163() { return "StringResource163"; }
    public static string StringResource164() { return "StringResource164"; }
    public static string StringResource165() { return "StringResource165"; }
    public static string StringResource169() { return "StringResource169"; }
    public static string StringResource170() { return "StringResource170"; }
    public static string StringResource171() { return "StringResource171"; }
    public static string StringResource172() { return "StringResource172"; }
    public static string StringResource173() { return "StringResource173"; }
    public static string StringResource174() { return "StringResource174"; }
    public static string StringResource175() { return "StringResource175"; }
    public static string StringResource177() { return "StringResource177"; }
    public static string StringResource178() { return "StringResource178"; }
    public static string StringResource179() { return "StringResource179"; }
    public static string StringResource180() { return "StringResource180"; }
    public static string StringResource181() { return "StringResource181"; }
    public static string StringResource182() { return "StringResource182"; }
    public static string StringResource183() { return "StringResource183"; }
    public static string StringResource184() { return "StringResource184"; }
    public static string StringResource185() { return "StringResource185"; }
    public static string StringResource186() { return "StringResource186"; }
    public static string StringResource187() { return "StringResource187"; }
    public static string StringResource188() { return "StringResource188"; }
    public static string StringResource189() { return "StringResource189"; }
    public static string StringResource190() { return "StringResource190"; }
    public static string StringResource191() { return "StringResource191"; }
    public static string StringResource192() { return "StringResource192"; }
    public static string StringResource193() { return "StringResource193"; }
    public static string StringResource194() { return "StringResource194"; }
    public static string StringResource195() { return "StringResource195"; }
    public static string StringResource196() { return "StringResource196"; }
    public static string StringResource197() { return "StringResource197"; }
    public static string StringResource198() { return "StringResource198"; }
    public static string StringResource199() { return "StringResource199"; }
    public static string StringResource200() { return "StringResource200"; }
    public static string StringResource201() { return "StringResource201"; }
    public static string StringResource202() { return "StringResource202"; }
    public static string StringResource203() { return "StringResource203"; }
    public static string StringResource204() { return "StringResource204"; }
    public static string StringResource205() { return "StringResource205"; }
    public static string StringResource206() { return "StringResource206"; }
    public static string StringResource207() { return "StringResource207"; }
    public static string StringResource208() { return "StringResource208"; }
    public static string StringResource225() { return "StringResource225 {0}"; }
    public static string StringResource226() { return "StringResource226 {0}"; }
    public static string StringResource228() { return "StringResource228"; }
    public static string StringResource230() { return "StringResource230 {0}"; }
    public static string StringResource231() { return "StringResource231"; }
    public static string StringResource233() { return "StringResource233"; }
    public static string StringResource234() { return "StringResource234"; }
    public static string StringResource236() { return "StringResource236"; }
    public static string StringResource237() { return "StringResource237 {0} {1} {2} {3}"; }
    public static string StringResource239() { return "StringResource239 {0}"; }
    public static string StringResource304() { return "StringResource304"; }
    public static string StringResource384() { return "StringResource384"; }
}
