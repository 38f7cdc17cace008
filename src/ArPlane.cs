/*
 * Tracks one AR plane object. It registers with MenuArSetup while enabled and deregisters when
 * disabled, logs its creation and destruction to DebugWindow, and Show and Hide toggle every
 * MeshRenderer beneath it.
 */
using UnityEngine;

public class ArPlane : MonoBehaviour {
    private LineRenderer lr;

    void Start() {
        DebugWindow.PrintMessage(string.Format("\tAdded plane {0}", name), Color.yellow);
    }

    void Update() {

    }

    private void OnEnable() {
        // Runs on each enable, so a plane that is re-enabled later is registered again.
        MenuArSetup.Instance().RegisterPlane(this);
    }

    private void OnDisable() {
        MenuArSetup.Instance().DeregisterPlane(this);
    }

    private void OnDestroy() {
        DebugWindow.PrintMessage(string.Format("\tDestroying plane {0}", name), Color.red);
    }

    public void Show() {
        foreach (MeshRenderer mr in GetComponentsInChildren<MeshRenderer>()) {
            mr.enabled = true;
        }
    }

    public void Hide() {
        foreach (MeshRenderer mr in GetComponentsInChildren<MeshRenderer>()) {
            mr.enabled = false;
        }
    }



}
