/*
 * Tests the behaviours in the Vuforia namespace: timed self-destruction, choosing the platform
 * player and the component factory, replacing materials with a mask, removing meshes and word
 * text, and plain components added by type. Each test builds objects with the inherited Add and
 * Make helpers, steps frames where the behaviour acts at start-up or over time, and then checks
 * components, materials or singletons.
 */
using System;
using UnityEngine;
using Vuforia;
using Xunit;

public class VuforiaTests : Scene
{
    [Fact]
    public void DestroyRemovesItsObjectAfterLifetime()
    {
        var timed = Add<Destroy>("Timed");
        timed.lifetime = 1;
        // With lifetime 1, the object must still exist after 49 frames and be gone by 52; the test
        // then checks both the reference and a name lookup.
        Frames(49);
        Assert.True(timed.gameObject);
        Frames(3);
        Assert.False(timed.gameObject);
        Assert.Null(GameObject.Find("Timed"));
    }

    [Theory]
    [InlineData(RuntimePlatform.Android, typeof(AndroidUnityPlayer))]
    [InlineData(RuntimePlatform.IPhonePlayer, typeof(IOSUnityPlayer))]
    [InlineData(RuntimePlatform.LinuxPlayer, typeof(NullUnityPlayer))]
    public void VuforiaBehaviourPicksThePlayerAndSetsTheFactory(RuntimePlatform platform, Type player)
    {
        // The platform is set before the behaviour is added, because the player type is expected
        // to be chosen when it is created.
        Application.platform = platform;
        // Clearing the factory first shows that the new VuforiaBehaviour installs its own factory
        // instead of finding one already set.
        BehaviourComponentFactory.Instance = null;
        var vuforia = Add<VuforiaBehaviour>("ARCamera");
        Assert.IsType(player, vuforia.UnityPlayer);
        Assert.IsType<VuforiaBehaviourComponentFactory>(BehaviourComponentFactory.Instance);
        Assert.NotNull(vuforia.GetComponent<ComponentFactoryStarterBehaviour>());
        Assert.Same(vuforia, VuforiaBehaviour.Instance);
    }

    [Fact]
    public void MaskOutPutsTheMaskInEverySlot()
    {
        var mask = new Material();
        var one = Add<MeshRenderer>("One");
        one.sharedMaterials = new[] { new Material() };
        var two = Add<MeshRenderer>("Two");
        two.sharedMaterials = new[] { new Material(), new Material() };
        one.gameObject.AddComponent<MaskOutBehaviour>().maskMaterial = mask;
        two.gameObject.AddComponent<MaskOutBehaviour>().maskMaterial = mask;
        Frames(1);
        // The mask goes into every slot while the slot count is kept: one slot stays one, two stay
        // two.
        Assert.Equal(new[] { mask }, one.sharedMaterials);
        Assert.Equal(new[] { mask, mask }, two.sharedMaterials);
    }

    [Fact]
    public void TurnOffRemovesTheMeshAndTheWordText()
    {
        var model = Add<MeshRenderer>("Model");
        model.gameObject.AddComponent<MeshFilter>();
        model.gameObject.AddComponent<TurnOffBehaviour>();
        var word = Add<MeshRenderer>("Word");
        Make("Text").transform.parent = word.transform;
        word.gameObject.AddComponent<TurnOffWordBehaviour>();
        Frames(1);
        Assert.Null(model.GetComponent<MeshRenderer>());
        Assert.Null(model.GetComponent<MeshFilter>());
        Assert.Null(word.GetComponent<MeshRenderer>());
        // TurnOffWordBehaviour must destroy the "Text" child itself, not just detach it, because
        // the global name lookup also finds nothing.
        Assert.Null(word.transform.FindChild("Text"));
        Assert.Null(GameObject.Find("Text"));
    }

    [Fact]
    public void EmptySubclassesAreComponents()
    {
        Type[] types = { typeof(BackgroundPlaneBehaviour), typeof(CloudRecoBehaviour), typeof(CylinderTargetBehaviour),
            typeof(HideExcessAreaBehaviour), typeof(ImageTargetBehaviour), typeof(MarkerBehaviour), typeof(MultiTargetBehaviour),
            typeof(ObjectTargetBehaviour), typeof(PropBehaviour), typeof(ReconstructionBehaviour), typeof(ReconstructionFromTargetBehaviour),
            typeof(SmartTerrainTrackerBehaviour), typeof(SurfaceBehaviour), typeof(TextRecoBehaviour), typeof(UserDefinedTargetBuildingBehaviour),
            typeof(VideoTextureRenderer), typeof(VirtualButtonBehaviour), typeof(WebCamBehaviour), typeof(VideoBackgroundBehaviour) };
        var go = Make("Vuforia");
        // Each type must be addable on its own and come back as exactly that type.
        foreach (Type t in types) Assert.IsType(t, go.AddComponent(t));
        go.AddComponent<KeepAliveBehaviour>();
        // Neither component was added directly, yet the object is expected to have both a
        // VuforiaBehaviour and a Camera by this point.
        Assert.NotNull(go.GetComponent<VuforiaBehaviour>());
        Assert.NotNull(go.GetComponent<Camera>());
    }
}
