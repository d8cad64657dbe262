/*
 * Every frame, in the editor as well, publishes this object's camera view-projection, remapped to
 * texture space, as the global shader matrix _ShadowProjTM.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShadowProjUtility : MonoBehaviour {

    void Update() {
        var projCamera = gameObject.GetComponent<Camera>();
        if (projCamera ) {
            // This bias matrix maps clip x and y from -1..1 to 0..1 after the divide by w, so x -1
            // gives 0 and x 1 gives 1; z is left unchanged.
            var m0 = Matrix4x4.identity;
            m0.m00 = 0.5f;
            m0.m11 = 0.5f;
            m0.m03 = 0.5f;
            m0.m13 = 0.5f;
            var mat = m0 * projCamera.projectionMatrix * projCamera.worldToCameraMatrix;
            Shader.SetGlobalMatrix("_ShadowProjTM", mat);
        } else {
            Debug.LogError("No camera for shadow projection found !");
        }
    }
}
