//A menu option whose value is changed with left and right
public interface Adjustment : HasMenuValue
{
    void AdjustLeft();
    void AdjustRight();
}
