/*
 * Drives a level-two session through its text commands to check touch sticks and scene helpers.
 * Touch presses a stick by its object name, reads its keys while held, then releases it, so each
 * check starts from a released stick. The first test builds throttle and pedal sticks at one
 * screen point and checks which keys given offsets produce. The second checks timed rotation, a
 * timed projectile, the shadow projection matrix and checkpoint child counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SceneHelperTests
{
    static List<PressedKey> Touch(Session session, Joystick stick, float x, float y)
    {
        session.Run("touch " + stick.name + " " + x + " " + y);
        // Keys are read before the release, since a released stick gives none, as the last
        // throttle check shows.
        var keys = stick.GetPressedKeys().ToList();
        session.Run("release " + stick.name);
        return keys;
    }

    /// <summary>
    /// At 160 dpi the throttle's dead zone is 9.4 pixels up and down and 18.9 to the sides.
    /// </summary>
    [Fact]
    public void TheOtherSticksGiveTheirKeysFromATouch()
    {
        using var session = Session.InLevel(2);
        Joystick Stick(string name, Type type)
        {
            var go = new GameObject(name, typeof(RectTransform), typeof(Image), type);
            go.transform.position = new Vector3(640f, 500f, 0f);
            return (Joystick)go.GetComponent(type);
        }
        var throttle = Stick("Throttle", typeof(ThrottleJoystick));

        // An offset of 15 by 5 lies inside both dead-zone limits, so no key; 25 by 12 passes both,
        // giving one power key and one turn key, each at full value.
        Assert.Empty(Touch(session, throttle, 15f, 5f));
        var keys = Touch(session, throttle, 25f, 12f);
        Assert.Equal(new[] { PressedKeyCode.EnginePowerUp, PressedKeyCode.TurnRightPressed }, keys.Select(k => k.Code));
        Assert.All(keys, k => Assert.Equal(1f, k.Value));
        // Negating both offsets swaps each key for its opposite.
        Assert.Equal(new[] { PressedKeyCode.EnginePowerDown, PressedKeyCode.TurnLeftPressed }, Touch(session, throttle, -25f, -12f).Select(k => k.Code));
        Assert.Empty(throttle.GetPressedKeys());

        Assert.Equal(PressedKeyCode.TurnLeftPressed, Touch(session, Stick("LeftPedal", typeof(LeftPedalJoystick)), 30f, 0f).Single().Code);
        Assert.Equal(PressedKeyCode.TurnRightPressed, Touch(session, Stick("RightPedal", typeof(RightPedalJoystick)), -30f, 0f).Single().Code);
    }

    [Fact]
    public void TheSceneHelpersDoTheirWork()
    {
        using var session = Session.InLevel(2);

        var windmill = GameObject.FindObjectOfType<RotatingItem>().transform;
        float turned = windmill.rotation.eulerAngles.y;
        session.Run("wait 2");
        // Two seconds of waiting should add two degrees, compared to one decimal place.
        Assert.Equal(turned + 2f, windmill.rotation.eulerAngles.y, 1);

        var projectile = GameObject.FindObjectOfType<PlayAnimOnKeyUp>().mainProjectile;
        Assert.False(projectile.activeSelf);
        // The projectile is active one second after Space and inactive again 1.5 seconds later.
        session.Run("key Space", "wait 1");
        Assert.True(projectile.activeSelf);
        session.Run("wait 1.5");
        Assert.False(projectile.activeSelf);

        // The projector looks straight down from 50 m, so the point below it is the texture's middle.
        var matrix = Shader.GetGlobalMatrix("_ShadowProjTM");
        var centre = matrix.MultiplyPoint(Vector3.zero);
        Assert.Equal(0.5f, centre.x, 3);
        Assert.Equal(0.5f, centre.y, 3);
        // Ten metres along x moves the projected point beyond 0.55, so texture x grows with world
        // x.
        Assert.True(matrix.MultiplyPoint(new Vector3(10f, 0f, 0f)).x > 0.55f);

        Assert.Null(GameObject.FindObjectOfType<MeshBrush.SaveCombinedMesh>());

        var checkpoints = GameObject.FindObjectOfType<CheckpointController>();
        // Of the nine transforms found, three match the "Active" argument and three carry a
        // Checkpoint.
        Assert.Equal(3, checkpoints.GetComponentsInChildrenRecursivly<Transform>("Active").Length);
        Assert.Equal(9, checkpoints.GetComponentsInChildrenRecursivly<Transform>().Length);
        Assert.Equal(3, checkpoints.GetComponentsInChildrenRecursivly<Checkpoint>().Length);
    }
}
