#pragma warning disable 649
using UnityEngine;
using System;

namespace UnityEngine.XR.iOS
{
    public enum LightDataType {
        LightEstimate,
        DirectionalLightEstimate
    }
 
    /// <summary>
    /// The long backing type matches the native 64-bit code. The 1xx codes concern configuration
    /// and sensors, and 200 concerns world tracking.
    /// </summary>
    public enum ARErrorCode : long {
        ARErrorCodeUnsupportedConfiguration = 100,
        ARErrorCodeSensorUnavailable       = 101,
        ARErrorCodeSensorFailed            = 102,
        ARErrorCodeWorldTrackingFailed     = 200
    }

    /// <summary>
    /// NotAvailable is 0, so an unset state reads as not available.
    /// </summary>
    public enum ARTrackingState
    {
        ARTrackingStateNotAvailable,
        ARTrackingStateLimited,
        ARTrackingStateNormal
    }

    public enum ARTrackingStateReason
    {
        ARTrackingStateReasonNone,
        ARTrackingStateReasonInitializing,
        ARTrackingStateReasonExcessiveMotion,
        ARTrackingStateReasonInsufficientFeatures
    }
    
    /// <summary>
    /// Flags are combined with |, e.g. FeaturePoint | ExistingPlane = 1 | 8 = 9.
    /// </summary>
    [System.Flags]
    public enum ARHitTestResultType : long
    {
        ARHitTestResultTypeFeaturePoint = (1 << 0),
        ARHitTestResultTypeHorizontalPlane = (1 << 1),
        ARHitTestResultTypeVerticalPlane = (1 << 2),
        ARHitTestResultTypeExistingPlane = (1 << 3),
        ARHitTestResultTypeExistingPlaneUsingExtent = (1 << 4),
    }

    public enum UnityARAlignment
    {
        UnityARAlignmentGravity,
        UnityARAlignmentGravityAndHeading,
        UnityARAlignmentCamera
    }

    public enum ARPlaneAnchorAlignment : long {
        ARPlaneAnchorAlignmentHorizontal
    }

    /// <summary>
    /// These are bit values without [Flags], so ResetTracking | RemoveExistingAnchors is 3 and
    /// ToString prints "3" rather than the names.
    /// </summary>
    public enum UnityARSessionRunOption
    {
        ARSessionRunOptionResetTracking = (1 << 0),                 // < Resets tracking.
        ARSessionRunOptionRemoveExistingAnchors = (1 << 1),                  // < Removes existing anchors from the session.
    }

    /// <summary>
    /// None is 0, and Horizontal is the lowest bit.
    /// </summary>
    public enum UnityARPlaneDetection
    {
        None = 0,
        Horizontal = 1
    }

    /// <summary>
    /// long backing, ordered from NotAvailable (0) up to Good (3).
    /// </summary>
    public enum ARTrackingQuality : long{
        ARTrackingQualityNotAvailable,
        ARTrackingQualityLimited,
        ARTrackingQualityPoor,
        ARTrackingQualityGood
    };

    /// <summary>
    /// Managed counterpart of UnityARHitTestResult, where the anchor is given by its identifier
    /// string.
    /// </summary>
    public struct ARHitTestResult
    {
        public ARHitTestResultType type;
        public double distance;
        public Matrix4x4 localTransform;
        public Matrix4x4 worldTransform;
        public string anchorIdentifier;
        public bool isValid;
    }

    /// <summary>
    /// Two native texture handles: one for the Y plane and one for the CbCr plane.
    /// </summary>
    public struct ARTextureHandles
    {
        public System.IntPtr textureY;
        public System.IntPtr textureCbCr;
    }

    /// <summary>
    /// double fields match the native CGFloat width on 64-bit devices.
    /// </summary>
    public struct ARPoint
    {
        public double x;
        public double y;
    }

    public struct ARSize
    {
        public double width;
        public double height;
    }

    /// <summary>
    /// Origin plus size, so the right edge is origin.x + size.width.
    /// </summary>
    public struct ARRect
    {
        public ARPoint origin;
        public ARSize size;
    }


    //clientside representation of ARAnchors
    public struct ARPlaneAnchor
    {
        //ARKit generated identifier for the plane
        public string identifier;
        //Pose in world space of the plane's transform
        //Orientation of the plane is relative to gravity (Y is up)
        public Matrix4x4 transform;
        //Plane can either be a floor or a wall
        public ARPlaneAnchorAlignment alignment;
        //Center of the plane in the anchor's coordinate space
        public Vector3 center;
        //Extents which represent the plane's bounding box (in local coordinate space)
        public Vector3 extent;
    }	

    public struct ARAnchor
    {
        //ARKit generated identifier for the plane
        public string identifier;
        //Pose in world space of the plane's transform
        //Orientation of the plane is relative to gravity (Y is up)
        public Matrix4x4 transform;
    }


    public struct ARLightEstimate
    {
        //The computed intensity of the light, in lumens.
        public float ambientIntensity;

    }

    public struct ARFrame
    {
        public double timestamp;
        //The current video frame image.
        public System.IntPtr capturedImage;
        //Describes the camera's position, orientation, and imaging parameters.
        public ARCamera camera;
        //Estimates the environment's lighting conditions.
        private ARLightEstimate lightEstimate;
    }

    public struct ARUserAnchor
    {
        //ARKit generated identifier for the user anchor
        public string identifier;

        //Pose in world space of the anchor's transform
        public Matrix4x4 transform;
    }
}
#pragma warning restore 649
