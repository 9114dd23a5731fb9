/*
 * Runs the project's test behaviours frame by frame with Engine.Step and checks, in order, the
 * lines they log into Logs, which GameTest fills from Unity's log callback.
 */
using UnityEngine;
using Xunit;

/// <summary>The project's engine test behaviours (each was a test scene), run by the frame loop.</summary>
public class EngineBehaviourTests : GameTest
{
    [Fact]
    public void TestAwakeLogsTheLifecycleInUnityOrder()
    {
        GameObject go = new GameObject("awake");
        go.AddComponent<testAwake>();
        // AddComponent runs Awake and OnEnable at once, while Start waits for the first step.
        Assert.Equal(new[] { "Awake", "OnEnable" }, Logs);
        Engine.Step();
        Engine.Step();
        Object.Destroy(go);
        Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "Update", "LateUpdate" }, Logs);
        // Destroy takes effect only at the end of a frame, so OnDestroy is logged after this
        // further step.
        Engine.Step();
        Assert.Equal("OnDestroy", Logs[Logs.Count - 1]);
        // Unity's overloaded equality makes a destroyed object equal null even though the
        // reference remains.
        Assert.True(go == null);
    }

    [Fact]
    public void DestroyedEffectReadsAsNullFromTheNextFrame()
    {
        GameObject go = new GameObject("destroy");
        go.AddComponent<TestDestroy2>();
        go.AddComponent<TestDestroy1>();
        Engine.Step();
        // TestDestroy2 cloned the effect and destroyed it in Start; TestDestroy1 still sees its sibling.
        Assert.Equal(new[] { "fx_person_buff_baoji(Clone) (UnityEngine.GameObject),fx_person_buff_baoji(Clone) (UnityEngine.GameObject)", "destroy" }, Logs);
        Engine.Step();
        Assert.Equal("null,null", Logs[2]);
        Object.Destroy(go.GetComponent<TestDestroy2>());
        Engine.Step();
        Engine.Step();
        Assert.Equal("null", Logs[Logs.Count - 1]);
    }

    [Fact]
    public void QuaternionsComposeRightToLeft()
    {
        new GameObject("q").AddComponent<TestQuaternion>();
        Engine.Step();
        Assert.Equal("(0.0, 1.0, 0.0)", Logs[0]);
    }
}
