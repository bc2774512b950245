/// <summary>
/// The training target: Out, then InWait for the gap, In while shown, OutWait for the miss timer.
/// None is training stopped.
/// </summary>
public enum TrainingBtnState
{
    None,
    Out,
    InWait,
    In,
    OutWait,
}
