using UnityEngine;
using UnityEngine.Audio;

public class StartingReverb : MonoBehaviour
{
    public AudioMixer mixer;
    public ReverbSetting reverb;
    public bool detectOutside; //Whether to make the parameters update periodically outside

    private float outsideTime;

    private void Start()
    {
        mixer.SetFloat("ReverbLevel", reverb.reverbLevel);
        mixer.SetFloat("ReverbDecay", reverb.reverbDecay);
    }

    private void Update()
    {
        if (outsideTime > 0.1f && detectOutside)
        {
            //Set the parameters every so often for Secret Ring, rather than PVC which overrides it
            mixer.SetFloat("ReverbLevel", reverb.reverbLevel);
            mixer.SetFloat("ReverbDecay", reverb.reverbDecay);
        }

        outsideTime += Time.deltaTime;
    }

    public void NotifyInside()
    {
        outsideTime = 0;
    }
}
