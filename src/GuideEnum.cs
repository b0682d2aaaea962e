/// <summary>
/// The tutorial's steps, in order: GuideCtrl moves on by adding one, so Finish follows Step14.
/// </summary>
public enum GuideEnum
{
    None = -1,
    Step0,
    Step1,
    Step2,
    Step3,
    Step4,
    Step5,
    Step6,
    Step7,
    Step8,
    Step9,
    Step10,
    Step11,
    Step12,
    Step13,
    Step14,
    Finish,
}
