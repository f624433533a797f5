// The controls tutorial shown in a new game (pnl_opreation_tutorial); others wait while it is open.
public class UIOperationTutorial : UISingleton<UIOperationTutorial>
{
}
