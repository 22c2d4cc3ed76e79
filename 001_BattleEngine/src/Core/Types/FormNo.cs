namespace BattleEngine.Core.Types;

/// <summary>
/// Form numbers within a species (the FF of personal_data_NNNN_FF.json). Form0 is the default
/// form; the named forms are the ones the engine switches to.
/// </summary>
public enum FormNo : ushort
{
    Form0 = 0,
    Form1 = 1,
    Form2 = 2,
    Form3 = 3,

    None = Form0,
    MorupekoStandard = Form0,
    SheimiSky = Form1,
    PowarunRain = Form2,
    PowarunSnow = Form3,
    Zigarude100Per = 4,
}
