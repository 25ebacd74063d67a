/*
 * Forwards every message Unity logs, exceptions included, to Util.CustomLog while the component is
 * enabled, substituting empty text for a null condition or stack trace.
 */
using UnityEngine;

public class GlobalExceptionHandler : MonoBehaviour {
    private void OnEnable() {
        Application.logMessageReceived += LogCallback;
    }

    private void LogCallback(string condition, string stackTrace,LogType type) {
        Util.CustomLog($"GlobalExceptionHandler: type={type.ToString()} , condition={condition ?? ""} , stackTrace={stackTrace ?? ""}");
    }

    private void OnDisable() {
        Application.logMessageReceived -= LogCallback;
    }
}
