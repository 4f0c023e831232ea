/// <summary>
/// Contracts for the message panels that register with MessageManager. IsShowing is true while a
/// message is open, and IsFinish becomes true once it is answered.
/// </summary>
public interface ITwoChoiceMessageHandler
{
    bool IsShowing();
    void ShowMessage(MessageManager.TwoChoiceMessage message);
    bool IsFinish();
}

public interface IImageMessageHandler
{
    bool IsShowing();
    void ShowMessage(MessageManager.ImageMessage message);
    bool IsFinish();
}
