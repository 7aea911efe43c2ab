/*
 * An OpenGL ES 2.0 surface that draws coloured point clouds and lets the user orbit and zoom by
 * touch. DrawPointClouds replaces the renderer's cloud list and requests a frame; with RenderMode
 * set to WhenDirty, frames are drawn only after RequestRender. The nested renderer copies all
 * clouds into two vertex buffers (positions and colours) and copies them again when the set of
 * clouds changes. It draws each visible cloud as a slice of those buffers with its own transform.
 * The gesture listeners change the renderer's Rotation and Distance from touch events and request
 * a redraw, and OnDrawFrame reads them on the next frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Android.Content;
using Android.Opengl;
using Android.Runtime;
using Android.Util;
using Android.Views;
using MelneLin.Android.Definitions.Models;
using MelneLin.Helpers;
using Javax.Microedition.Khronos.Opengles;
using Color = System.Drawing.Color;
using Matrix = Android.Opengl.Matrix;
using View = Android.Views.View;

namespace MelneLin.Android.Views.Rtc
{
    /**
     * <summary>Render view for point clouds only (cloud control module in DOT.NET not supported) </summary>
     */
    public class RtcRenderView : GLSurfaceView
    {
        /// <summary>
        /// Created in Init, and also reached by the nested gesture listeners through their view
        /// reference.
        /// </summary>
        private RtcRenderer _renderer;
        private GestureDetector _gestureDetector;
        private ScaleGestureDetector _scaleGestureDetector;
        /// <summary>
        /// The previous point of the current drag; Vector2.Zero means no point yet. OnScroll sets
        /// it and OnTouchEvent clears it on Up or Cancel.
        /// </summary>
        private Vector2 _firstTouchPoint;
        
        // <inheritdoc />
        public RtcRenderView(Context context) : base(context)
        {
            Init(context);
        }

        // <inheritdoc />
        public RtcRenderView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context);
        }

        // <inheritdoc />
        public override bool OnTouchEvent(MotionEvent e)
        {
            // The pinch detector sees each event first, and while a pinch is in progress the event
            // is consumed, so a two-finger zoom does not also rotate the scene.
            if (_scaleGestureDetector.OnTouchEvent(e))
            {
                if (_scaleGestureDetector.IsInProgress)
                {
                    return true;
                }
            }
            
            // Scrolls, double taps and downs are handled by GestureListener, whose handlers return
            // true, so the view keeps receiving the rest of the gesture.
            if (_gestureDetector.OnTouchEvent(e))
            {
                return true;
            }
            
            // Clearing the anchor here makes the next drag start from its own first point instead
            // of the end of the previous drag.
            if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel)
            {
                _firstTouchPoint = Vector2.Zero;
            }

            return base.OnTouchEvent(e);
        }

        /**
         * <summary>Draw pointclouds</summary>
         */
        public void DrawPointClouds(IEnumerable<RtcRenderPointCloud> pointClouds)
        {
            // clear
            _renderer.Clouds.Clear();

            // A null or empty argument leaves the list empty, so the next frame only clears the
            // screen.
            if (pointClouds != null && pointClouds.Any())
            {
                _renderer.Clouds.AddRange(pointClouds);
            }

            // draw
            RequestRender();
        }

        // init view items
        private void Init(Context context)
        {
            // The ES version has to be set before SetRenderer, because GLSurfaceView creates the
            // context when the renderer is attached.
            SetEGLContextClientVersion(2);

            _renderer = new RtcRenderer();
            SetRenderer(_renderer);
            
            // Set after SetRenderer, as GLSurfaceView requires; from then on frames are drawn only
            // on demand.
            RenderMode = Rendermode.WhenDirty;

            _gestureDetector = new GestureDetector(context, new GestureListener(this));
            _scaleGestureDetector = new ScaleGestureDetector(context, new ScaleGestureListener(this));
        }
        
        // renderer
        private class RtcRenderer : Java.Lang.Object, IRenderer
        {
            /// <summary>
            /// Far clipping distance of the frustum, also used as the limit for the camera's z
            /// position.
            /// </summary>
            private const float FAR_PLANE_Z = 100;
            /// <summary>
            /// Subtracted from Distance to place the camera, so the default Distance of 1 puts the
            /// camera at z = −49.
            /// </summary>
            private const float SCENE_HALF_DEEP = 50;
            
            // MVP matrixes
            private readonly float[] _vPMatrix = new float[16];
            /// <summary>
            /// The projection matrix is rebuilt in OnSurfaceChanged, and the other matrices are
            /// rewritten every frame.
            /// </summary>
            private readonly float[] _projectionMatrix = new float[16];
            private readonly float[] _viewMatrix = new float[16];
            private readonly float[] _rotationMatrix = new float[16];

            // shader program for drawing
            private int _glProgram;
            /// <summary>
            /// Location of uMVPMatrix, looked up in PrepareRenderer and loaded once per visible
            /// cloud.
            /// </summary>
            private int _vPMatrixHandle;

            /// <summary>
            /// _isPrepared and _preparedClouds decide whether the GPU buffers match the current
            /// clouds. _buffers holds the buffer names so they can be deleted before new ones are
            /// made.
            /// </summary>
            private bool _isPrepared;
            private RtcRenderPointCloud[] _preparedClouds;
            private int[] _buffers;
            
            // consts
            private const int MATRIX_SIZE = 16;
            /// <summary>
            /// The buffers hold 32-bit floats, three for each position and three for each colour.
            /// </summary>
            private const int BYTES_PER_FLOAT = 4;
            private const int COLORS_PER_POINT = 3;
            private const int COORDINATES_PER_POINT = 3;
            /// <summary>
            /// One buffer for positions and one for colours.
            /// </summary>
            private const int VERTEX_BUFFERS_COUNT = 2;
            
            /// <summary>
            /// Initial tilt about the X axis, inside the 180–360 range that the scroll handler
            /// clamps to.
            /// </summary>
            public const int INITIAL_AROUND_XY_ROTATION_ANGLE = 240;
            public const int INITIAL_DISTANCE = 1;
            
            // rtc turning
            public (float XY, float Z) Rotation { get; set; } = (INITIAL_AROUND_XY_ROTATION_ANGLE, 0);
            
            // move closer or further from scene
            public float Distance { get; set; } = INITIAL_DISTANCE;
            
            // data to display
            public List<RtcRenderPointCloud> Clouds { get; } = new();

            // <inheritdoc />
            public void OnDrawFrame(IGL10 gl)
            {
                // clear the screen
                GLES20.GlClear(GLES20.GlColorBufferBit);

                // scene is empty
                if (!Clouds.Any())
                {
                    // With no clouds the frame is just the clear colour.
                    return;
                }
                
                // Camera z is Distance − 50, clamped to [−100, 100]. Pinching Distance from 1 to 2
                // moves the camera from −49 to −48, closer to the origin it looks at.
                var cameraPositionZ = Distance - SCENE_HALF_DEEP;
                cameraPositionZ = cameraPositionZ > FAR_PLANE_Z ? FAR_PLANE_Z : cameraPositionZ;
                cameraPositionZ = cameraPositionZ < -FAR_PLANE_Z ? -FAR_PLANE_Z : cameraPositionZ;

                // calculate the projection and view transformation
                Matrix.SetLookAtM(
                    _viewMatrix,
                    0,
                    // camera position in the world
                    0, 0, cameraPositionZ,
                    // where to look at
                    0, 0, 0,
                    // camera rotation
                    0, 1, 0
                );

                // View-projection = projection × view, computed before the model rotation is
                // appended.
                Matrix.MultiplyMM(_vPMatrix, 0, _projectionMatrix, 0, _viewMatrix, 0);

                // Reset each frame so Rotation holds absolute angles rather than adding up over
                // frames.
                Matrix.SetIdentityM(_rotationMatrix, 0);
                
                // RotateM multiplies on the right, so points are turned about Z first and then
                // tilted about X.
                Matrix.RotateM(_rotationMatrix, 0, Rotation.XY, 1, 0, 0);
                Matrix.RotateM(_rotationMatrix, 0, Rotation.Z, 0, 0, 1);
                
                // Final matrix = projection × view × rotation; each cloud's own transform is
                // appended to it below.
                var mvpMatrix = new float[MATRIX_SIZE];
                Matrix.MultiplyMM(mvpMatrix, 0, _vPMatrix, 0, _rotationMatrix, 0);

                // draw
                var clouds = Clouds.ToArray();
                
                // GPU buffers are filled from the clouds present at the drawn frame and refilled
                // whenever a different set of clouds is passed.
                if (!_isPrepared || !clouds.SequenceEqual(_preparedClouds))
                {
                    // The element-by-element comparison uses the cloud type's own equality. Any
                    // change in membership or order copies the buffers again.
                    _isPrepared = true;
                    _preparedClouds = clouds;
                    PrepareRenderer(clouds);
                }
                
                // draw individual point clouds
                int startPosition = 0;

                // render cloud
                foreach (var cloud in clouds)
                {
                    // Each point is three floats, so 300 floats give 100 points.
                    var pointsCount = cloud.Coordinates.Length / COORDINATES_PER_POINT;

                    if (!cloud.IsVisible)
                    {
                        // Hidden clouds still occupy buffer space, so the offset must skip past
                        // their points for the next cloud to start at the right vertex.
                        startPosition += pointsCount;
                        continue;
                    }
                    
                    // pass the cloud transformation                    
                    var transformation = new float[16];
                    // The cloud's transform is applied to its points before the shared rotation,
                    // view and projection. The column-major layout matches what OpenGL matrix
                    // functions expect.
                    Matrix.MultiplyMM(transformation, 0, mvpMatrix, 0, cloud.Transformation.ToColumnMajorArray(), 0);
                    // Transpose is false because the array is already column-major.
                    GLES20.GlUniformMatrix4fv(_vPMatrixHandle, 1, false, transformation, 0);

                    // draw point array until the end
                    GLES20.GlDrawArrays(GLES20.GlPoints, startPosition, pointsCount);

                    startPosition += pointsCount;
                }
            }

            // <inheritdoc />
            public void OnSurfaceChanged(IGL10 gl, int width, int height)
            {
                // The viewport covers the whole surface, and the aspect ratio below keeps points
                // from stretching; for example, 1080×1920 gives 0.5625.
                GLES20.GlViewport(0, 0, width, height);

                var ratio = (float) width / height;

                // The near plane is at 3 and the far plane at FAR_PLANE_Z. At the default camera z
                // of −49 the origin is 49 units away, well inside the frustum.
                Matrix.FrustumM(_projectionMatrix, 0, -ratio, ratio, -1, 1, 3, FAR_PLANE_Z);
            }

            // <inheritdoc />
            public void OnSurfaceCreated(IGL10 gl, Javax.Microedition.Khronos.Egl.EGLConfig config)
            {
                // Channels are converted from 0–255 to the 0–1 range that GlClearColor takes.
                var color = Color.LightGray;
                
                GLES20.GlClearColor(color.R/255f, color.G/255f, color.B/255f, color.A/255f);
                
                // create shaders
                CompileShaders();

                // a new context has no buffers or attribute setup yet
                _buffers = null;
                // After a new context is created the next frame rebuilds the buffers and attribute
                // setup, even if the clouds are unchanged.
                _isPrepared = false;
            }

            // prepare render before first iteration
            private void PrepareRenderer(RtcRenderPointCloud[] clouds)
            {
                // points
                var pointsCoordinates = clouds.SelectMany(x => x.Coordinates).ToArray();
                // Positions and colours are concatenated in cloud order, which is what lets
                // OnDrawFrame address each cloud by a running vertex offset.
                var pointsColors = clouds.SelectMany(x => x.Colors).ToArray();

                var coordinatesCount = pointsCoordinates.Length;

                // float has 32 bits = 4 bytes
                var byteBufferColors = Java.Nio.ByteBuffer.AllocateDirect(pointsColors.Length * BYTES_PER_FLOAT);

                // use the device hardware's native byte order
                byteBufferColors.Order(Java.Nio.ByteOrder.NativeOrder());

                // create a floating point view to store the vertexBufferColors
                var vertexBufferColors = byteBufferColors.AsFloatBuffer();

                // add the coordinates to the FloatBuffer
                vertexBufferColors.Put(pointsColors);

                // set the buffer to read the first coordinate
                vertexBufferColors.Position(0);
                
                // coordinates buffer
                var byteBufferVertices = Java.Nio.ByteBuffer.AllocateDirect(
                    coordinatesCount * BYTES_PER_FLOAT
                );
                
                // Direct buffers in native byte order are required because GL reads the raw bytes.
                byteBufferVertices.Order(Java.Nio.ByteOrder.NativeOrder());

                // create a floating point view to store the vertexBufferCoordinates
                var vertexBufferCoordinates = byteBufferVertices.AsFloatBuffer();

                // add the coordinates to the FloatBuffer
                vertexBufferCoordinates.Put(pointsCoordinates);

                // set the buffer to read the first coordinate
                vertexBufferCoordinates.Position(0);

                // initialize byte buffers
                if (_buffers != null)
                {
                    // The previous buffers are deleted before new ones are generated, so repeated
                    // uploads do not pile up GPU memory.
                    GLES20.GlDeleteBuffers(VERTEX_BUFFERS_COUNT, _buffers, 0);
                }

                // Stored so the next call, or OnSurfaceCreated, can see which names are live.
                var buffers = _buffers = new int[VERTEX_BUFFERS_COUNT];
                
                // generate buffers
                GLES20.GlGenBuffers(VERTEX_BUFFERS_COUNT, buffers, 0);
                
                // 1 line for point coordinates 
                GLES20.GlBindBuffer(GLES20.GlArrayBuffer, buffers[0]);

                GLES20.GlBufferData(
                    GLES20.GlArrayBuffer,
                    coordinatesCount * BYTES_PER_FLOAT,
                    byteBufferVertices,
                    GLES20.GlStaticDraw
                );

                // Position and colour attributes are looked up by the names declared in the vertex
                // shader.
                var position = GLES20.GlGetAttribLocation(_glProgram, "vPosition");
                
                GLES20.GlEnableVertexAttribArray(position);
                // An offset of 0 refers to the buffer bound just above, which is why each bind
                // comes before its pointer call. Stride 0 means the three floats of each point are
                // tightly packed.
                GLES20.GlVertexAttribPointer(position, COORDINATES_PER_POINT, GLES20.GlFloat, false, 0, 0);

                // apply second buffer
                GLES20.GlBindBuffer(GLES20.GlArrayBuffer, buffers[1]);

                // Colour data is read as three floats per point from the second buffer.
                GLES20.GlBufferData(
                    GLES20.GlArrayBuffer,
                    coordinatesCount * BYTES_PER_FLOAT,
                    byteBufferColors,
                    GLES20.GlStaticDraw
                );
                
                // The vertex attribute that feeds the fColor varying.
                var color = GLES20.GlGetAttribLocation(_glProgram, "vColor");
                
                GLES20.GlEnableVertexAttribArray(color);
                // Same layout as positions: three tightly packed floats per point.
                GLES20.GlVertexAttribPointer(color, COORDINATES_PER_POINT, GLES20.GlFloat, false, 0, 0);

                // get description of shader's params once
                _vPMatrixHandle = GLES20.GlGetUniformLocation(_glProgram, "uMVPMatrix");
                
                // Set once per upload on the program that CompileShaders left in use; every point
                // is drawn 5 px wide.
                var pointSizeHandle = GLES20.GlGetUniformLocation(_glProgram, "uPointSize");
                GLES20.GlUniform1f(pointSizeHandle, 5.0f);
            }

            // build shaders
            private void CompileShaders()
            {
                // Outputs the colour passed from the vertex shader, fully opaque.
                const string fragmentShaderCode = @"  precision mediump float;
                varying vec3 fColor;
                void main() {
                    gl_FragColor = vec4(fColor, 1.0);
                }
            ";
            
                // Transforms each position by uMVPMatrix, sets the point size and passes the
                // colour through to the fragment shader.
                const string vertexShaderCode = @"  attribute vec4 vPosition;
                attribute vec3 vColor;
                varying vec3 fColor;
                uniform mat4 uMVPMatrix;
                uniform float uPointSize;
        
                void main() {
                    gl_PointSize = uPointSize;
                    gl_Position = uMVPMatrix * vPosition;
                    fColor = vColor;
                }
            ";

                // Both shaders are compiled from the source strings above.
                var vertexShader = LoadShader(GLES20.GlVertexShader, vertexShaderCode);
                var fragmentShader = LoadShader(GLES20.GlFragmentShader, fragmentShaderCode);

                // The program is linked from both shaders and then made current.
                _glProgram = GLES20.GlCreateProgram();

                GLES20.GlAttachShader(_glProgram, vertexShader);
                GLES20.GlAttachShader(_glProgram, fragmentShader);
                GLES20.GlLinkProgram(_glProgram);

                // Left in use, because the uniform calls in PrepareRenderer and OnDrawFrame target
                // the current program.
                GLES20.GlUseProgram(_glProgram);
            }

            // load shaders
            private int LoadShader(int type, string shaderCode)
            {
                // Returns the shader handle after compiling, for CompileShaders to attach.
                var shader = GLES20.GlCreateShader(type);
                GLES20.GlShaderSource(shader, shaderCode);
                GLES20.GlCompileShader(shader);

                return shader;
            }
        }

        // <summary>Process scaling gesture</summary>
        private class ScaleGestureListener : ScaleGestureDetector.SimpleOnScaleGestureListener
        {
            private readonly RtcRenderView _renderView;

            public ScaleGestureListener(RtcRenderView renderView)
            {
                _renderView = renderView;
            }

            // reduce or increse view distance 
            public override bool OnScale(ScaleGestureDetector detector)
            {
                // The zoom scales Distance multiplicatively, so spreading the fingers (factor > 1)
                // raises Distance and brings the camera nearer.
                _renderView._renderer.Distance *= detector.ScaleFactor;
                _renderView.RequestRender();

                return true;
            }
        }

        // <summary>Process touch gesture</summary>
        private class GestureListener : GestureDetector.SimpleOnGestureListener
        {
            private readonly RtcRenderView _renderView;

            /// <summary>
            /// Tilt is clamped between 180 and 360 degrees. Above 270 the scene is upside down, so
            /// horizontal drags are reversed.
            /// </summary>
            private const int MINIMUM_AROUND_XY_ROTATION_ANGLE = 180;
            private const int MIDDLE_AROUND_XY_ROTATION_ANGLE = 270;
            private const int MAXIMUM_AROUND_XY_ROTATION_ANGLE = 360;
            /// <summary>
            /// Degrees of rotation per pixel of drag.
            /// </summary>
            private const float TOUCH_SCALE_FACTOR = 0.5625f;

            // <inheritdoc />
            public GestureListener(RtcRenderView renderView)
            {
                _renderView = renderView;
            }

            // <summary>Tap the display to rotate it to an initial state</summary>
            public override bool OnDoubleTap(MotionEvent e)
            {
                // set initial state
                _renderView._renderer.Rotation = (
                    RtcRenderer.INITIAL_AROUND_XY_ROTATION_ANGLE,
                    0
                );
                
                // Restores the same distance and angles the renderer starts with.
                _renderView._renderer.Distance = RtcRenderer.INITIAL_DISTANCE;

                _renderView.RequestRender();
                return true;
            }

            // <summary>Rotate the display by moving your finger</summary>
            public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
            {
                // save first touch point
                var touchPoint = new Vector2(e2.GetX(), e2.GetY());

                // A zero coordinate means no anchor yet, so the current point is used and the
                // first scroll event produces no rotation.
                _renderView._firstTouchPoint = new Vector2(
                    _renderView._firstTouchPoint.X == 0 ? touchPoint.X : _renderView._firstTouchPoint.X,
                    _renderView._firstTouchPoint.Y == 0 ? touchPoint.Y : _renderView._firstTouchPoint.Y
                );

                // get x and y move distance
                var touchDistance = new Vector2(
                    -(touchPoint.X - _renderView._firstTouchPoint.X),
                    -(touchPoint.Y - _renderView._firstTouchPoint.Y)
                );

                // rotation angles
                var rotation = _renderView._renderer.Rotation;
                
                // flip horizontal rotation if user swipes on the bottom part of screen
                if (touchPoint.Y > _renderView.Height / 2)
                {
                    // Drags in the lower half of the view turn the scene the opposite way from
                    // drags in the upper half.
                    touchDistance.X *= -1;
                }
                
                // flip horizontal rotation if it is upside down
                if (rotation.XY > MIDDLE_AROUND_XY_ROTATION_ANGLE)
                {
                    // Past 270 degrees the scene is shown upside down, so the direction is flipped
                    // again.
                    touchDistance.X *= -1;
                }

                // In the upper half at tilt 240, dragging 100 px left gives touchDistance.X = 100,
                // so Z grows by 56.25 degrees. A 100 px upward drag raises tilt by 56.25, from 240
                // to 296.25.
                rotation.Z += touchDistance.X * TOUCH_SCALE_FACTOR;
                rotation.XY = Math.Min(
                    MAXIMUM_AROUND_XY_ROTATION_ANGLE,
                    Math.Max(MINIMUM_AROUND_XY_ROTATION_ANGLE, rotation.XY + touchDistance.Y * TOUCH_SCALE_FACTOR)
                );
                
                // Rotation is a value tuple, so the changed copy has to be written back.
                _renderView._renderer.Rotation = rotation;

                // draw
                _renderView.RequestRender();

                // Moving the anchor to the current point makes each scroll event rotate only by
                // its own delta.
                _renderView._firstTouchPoint = touchPoint;

                return true;
            }

            // <inheritdoc />
            public override bool OnDown(MotionEvent e)
            {
                // Returning true makes the detector report the down event as handled, so
                // OnTouchEvent returns true and the view keeps receiving the gesture.
                return true;
            }
        }
    }
}
