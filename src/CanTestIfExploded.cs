//Asked by CombatPlatform whether an enemy on it has exploded yet
public interface CanTestIfExploded
{
    bool HasExploded();
}
