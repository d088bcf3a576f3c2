using UnityEngine;
using Xunit;

public class MachineryTests : MachineTest
{
    [Fact]
    public void AScanWritesTheTextureThePlatformReadsAndThePlatformHoldsTheMarbleOnlyWhereTheScanIsBright()
    {
        Part<Transform>("Pillar", new Vector3(0, 3, 20), new Vector3(4, 9, 4));
        EtherealScanner scanner = Part<EtherealScanner>("Scanner", Vector3.zero);
        scanner.viewBasis = Part<Transform>("Eye", new Vector3(0, 4.5f, 10));
        EtherealTelevision tv = Part<EtherealTelevision>("Television", Vector3.zero);
        tv.gameObject.AddComponent<MeshRenderer>().sharedMaterial = off;
        tv.scanner = scanner;
        EtherealPlatform platform = Part<EtherealPlatform>("Platform", new Vector3(30, 5, 0), new Vector3(1, 1, 0.1f));
        platform.transform.rotation = Quaternion.Euler(90, 0, 0);
        platform.transform.localScale = new Vector3(10, 10, 1);
        platform.maskTexture = new RenderTexture(192, 128, 0);
        EngineHost.Frames(2);
        Texture2D scan = scanner.GetScanTexture();
        Assert.Same(scan, tv.GetComponent<Renderer>().material.GetTexture("_EmissionMap"));
        Assert.Equal(0f, scan.GetPixel(96, 64).r);

        scanner.Activate();
        EngineHost.Frames(130);
        Assert.Equal(0.83f, scan.GetPixel(96, 64).r, 2);
        Assert.Equal(Color.black, scan.GetPixel(96, 120));
        scan.pixels.CopyTo(platform.maskTexture.pixels, 0);
        scanner.enabled = false;
        Put(new Vector3(30, 5.5f, 0));
        EngineHost.Frames(30);
        Assert.True(platform.GetComponent<Collider>().enabled);
        Assert.Equal(5.25f, body.position.y, 1);

        Put(new Vector3(30, 5.3f, -4.4f));
        EngineHost.Frames(60);
        Assert.False(platform.GetComponent<Collider>().enabled);
        Assert.True(body.position.y < 1);
    }
}
