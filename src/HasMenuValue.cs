//A menu option that shows a value next to it
public interface HasMenuValue
{
    string GetCurrentValue();
}
