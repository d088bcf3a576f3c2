//Told by the marble at the end of every respawn (MarbleControl.RegisterRespawn)
public interface HasOnRespawn
{
    void OnRespawn();
}
