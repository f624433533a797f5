// How a mutable object's event is handled: it answers an event, checks a state, is stepped on, or is asked (A button).
public enum MOEventHandleType
{
    /// <summary>
    /// Numbered 0 to 3 in this order; inserting a member renumbers later ones.
    /// </summary>
    Responser, CheckState, Trigger, Ask
}
