using UnityEngine;

//One portal of the level's PortalNetwork. It counts once it is enabled: the marble touching it enables it
//(trigger messages reach disabled scripts), and from then on a respawn can bring the marble out of it
public class PortalTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag != "Player")
        {
            return;
        }

        enabled = true;
        PortalShaderInput shaderInput = GetComponent<PortalShaderInput>();
        if (shaderInput != null)
        {
            shaderInput.Animate();
        }
    }

    public bool IsTransporting()
    {
        PortalNetwork network = FindObjectOfType<PortalNetwork>();
        return network != null && network.IsPortaling() && network.GetCurrentPortal() == this;
    }
}
