/*
 * Static descriptors for MicroSIP windows. MainWnd matches the main window by "microsip",
 * DigitalPanel is built from 3 and MainWnd, and each dial-pad button is a "Button" under
 * DigitalPanel with its index and accepted captions. C# initializes static fields in textual
 * order, so MainWnd and DigitalPanel must stay declared above the fields that use them, or those
 * fields would receive null. Button indexes run 2 through 14, then jump to 17 for Clear; the two
 * call buttons each list an English and a German caption.
 */
namespace RALDATIA.WINAPI;

public static class MicroSipWindowsPatterns
{
    public static WindowSearch MainWnd = new WindowSearch("microsip");

    public static WindowSearch DigitalPanel = new WindowSearch(3, MainWnd);

    public static WindowSearch Button1 =
        new WindowSearch(WindowProps: "Button", WindowTexts: ["1"], Index: 2, Parent: DigitalPanel);

    public static WindowSearch Button2 =
        new WindowSearch(WindowProps: "Button", WindowTexts: ["2"], Index: 3, Parent: DigitalPanel);

    public static WindowSearch Button3 =
        new WindowSearch(WindowProps: "Button", WindowTexts: ["3"], Index: 4, Parent: DigitalPanel);

    public static WindowSearch Button4 =
        new WindowSearch(WindowProps: "Button", WindowTexts: ["4"], Index: 5, Parent: DigitalPanel);

    public static WindowSearch Button5 =
        new WindowSearch(WindowProps: "Button", WindowTexts: ["5"], Index: 6, Parent: DigitalPanel);

    public static WindowSearch Button6 =
        new WindowSearch(WindowProps: "Button", WindowTexts: ["6"], Index: 7, Parent: DigitalPanel);

    public static WindowSearch Button7 =
        new WindowSearch(WindowProps: "Button", WindowTexts: ["7"], Index: 8, Parent: DigitalPanel);

    public static WindowSearch Button8 =
        new WindowSearch(WindowProps: "Button", WindowTexts: ["8"], Index: 9, Parent: DigitalPanel);

    public static WindowSearch Button9 =
        new WindowSearch(WindowProps: "Button", WindowTexts: ["9"], Index: 10, Parent: DigitalPanel);

    public static WindowSearch Button0 =
        new WindowSearch(WindowProps: "Button", WindowTexts: ["0"], Index: 11, Parent: DigitalPanel);

    public static WindowSearch ButtonStar =
        new WindowSearch(WindowProps: "Button", WindowTexts: ["*"], Index: 12, Parent: DigitalPanel);

    public static WindowSearch ButtonSharp =
        new WindowSearch(WindowProps: "Button", WindowTexts: ["#"], Index: 13, Parent: DigitalPanel);

    public static WindowSearch ButtonPlus =
        new WindowSearch(WindowProps: "Button", WindowTexts: ["+"], Index: 14, Parent: DigitalPanel);

    public static WindowSearch ButtonClear =
        new WindowSearch(WindowProps: "Button", WindowTexts: ["C"], Index: 17, Parent: DigitalPanel);

    public static WindowSearch ButtonVoiceCall =
        new WindowSearch(WindowProps: "Button", WindowTexts: ["Call", "Anruf"], Index: 18, Parent: DigitalPanel);

    public static WindowSearch ButtonVideoCall =
        new WindowSearch(WindowProps: "Button", WindowTexts: ["Video Call", "Videoanruf"], Index: 19, Parent: DigitalPanel);
}
