/*
 * An image view that previews a picture with pinch and double-tap zoom, panning with edge glows,
 * and one-finger dragging to mark rectangular zones. Touches feed a scale detector and a gesture
 * detector. Their nested listeners change the live transform through SetCurrentMatrix, while
 * _originalMatrix keeps the centered fit used as the reset and minimum-zoom state. Zones are
 * stored in drawable coordinates, and ReDrawImage paints them onto a fresh copy of the clean
 * source bitmap. During a drag, each move paints a preview rectangle onto a copy of a snapshot
 * bitmap. Lifting the finger then either adds the zone or, if a pan took over, restores the
 * snapshot.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using AndroidX.Core.Content;
using System;
using System.Collections.Specialized;
using Rectangle = System.Drawing.Rectangle;
using Color = Android.Graphics.Color;
using MvvmCross.ViewModels;

namespace MelneLin.Android.Views.Ray
{
    public class RayPreviewImage: ImageView, View.IOnTouchListener
    {
        /// <summary>
        /// Absolute X scale limit: double-tap zooms straight to it, and OnScaleEnd pulls larger
        /// scales back to it.
        /// </summary>
        private const int MAX_SCALE = 6;

        private readonly Paint _selectionPaint;
        private readonly ScaleGestureDetector _scaleGestureDetector;
        private readonly GestureDetector _gestureDetector;
        private readonly RayPreviewEdgeEffects _edgeEffects;
        /// <summary>
        /// View-space point where the current zone drag began; reset to (0,0) once the drag ends.
        /// </summary>
        private readonly PointF _zoneStart;

        /// <summary>
        /// Clean, zone-free copy of the last assigned image; zones are painted onto copies of it,
        /// so zones that are removed disappear on the next redraw.
        /// </summary>
        private Bitmap _originalBitmap;
        /// <summary>
        /// Snapshot of the displayed bitmap taken when a drag starts; each move draws onto a new
        /// copy of it, so only the latest preview rectangle shows.
        /// </summary>
        private Bitmap _tempBitmap;
        /// <summary>
        /// _currentMatrix is the live pan and zoom transform; _originalMatrix is the fit computed
        /// by UpdateMatrix.
        /// </summary>
        private Matrix _currentMatrix;
        private Matrix _originalMatrix;

        /// <summary>
        /// Final measured size in pixels, used by UpdateMatrix as the target rectangle.
        /// </summary>
        private int _measuredHeight;
        private int _measuredWidth;

        /// <summary>
        /// _isDrawing spans a zone drag from its start to finger-up, _drawingActionIndex is the
        /// pointer index that started it, and _isMoving records that the gesture became a pan.
        /// </summary>
        private bool _isDrawing;
        private int _drawingActionIndex;
        private bool _isMoving;

        /// <summary>
        /// Zone rectangles in drawable coordinates; CollectionChanged drives a redraw only for
        /// collections assigned through the Zones setter.
        /// </summary>
        private MvxObservableCollection<Rectangle> _zones = new MvxObservableCollection<Rectangle>();

        public RayPreviewImage(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _selectionPaint = new Paint
            {
                Color = new Color(
                    ContextCompat.GetColor(Context, Resource.Color.colorPrimary3))
            };

            _scaleGestureDetector = new ScaleGestureDetector(context, new ScaleListener(this));
            _gestureDetector = new GestureDetector(context, new GestureListener(this));
            _edgeEffects = new RayPreviewEdgeEffects(context);

            _zoneStart = new PointF();

            // Deferred to the message queue so the first fit and redraw run after construction
            // instead of inside it.
            Post(() =>
            {
                UpdateMatrix();
                ReDrawImage();
            });

            // Makes sure Draw is called, since the edge glows are painted there on top of the
            // image.
            SetWillNotDraw(false);
            SetOnTouchListener(this);
        }

        public Bitmap BitmapImage
        {
            // This is the displayed bitmap, which already has the zones painted on, not the clean
            // source.
            get => (Drawable as BitmapDrawable)?.Bitmap;
            set
            {
                SetImageBitmap(value);
                // Keep an immutable ARGB_8888 copy as the clean source, because the displayed
                // bitmap is later replaced and recycled by ReDrawImage.
                _originalBitmap = (Drawable as BitmapDrawable)?.Bitmap?.Copy(Bitmap.Config.Argb8888, false);
                UpdateMatrix();
                ReDrawImage();
            }
        }

        public MvxObservableCollection<Rectangle> Zones
        {
            get => _zones;
            set
            {
                // Same instance: return early so the handler is not attached a second time.
                if(ReferenceEquals(_zones, value)) return;
                if (_zones is INotifyCollectionChanged oldCollection)
                    oldCollection.CollectionChanged -= ZonesCollectionChanged;
                _zones = value;
                if (_zones is INotifyCollectionChanged newCollection)
                    newCollection.CollectionChanged += ZonesCollectionChanged;
            }
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            // Each edge effect translates and rotates the canvas and then restores to this count, so
            // every effect starts from the untransformed state.
            var restoreCount = canvas.Save();
            // Content area inside the padding, which the edge glows are sized to.
            var width = Width - PaddingLeft - PaddingRight;
            var height = Height - PaddingTop - PaddingBottom;

            // Rotates the canvas so the effect, which draws along its top edge, faces the wanted
            // side; width and height are swapped for the left and right sides. Returns whether the
            // effect still needs frames.
            bool DrawEdgeEffect(EdgeEffect edgeEffect, int rotation, float dx, float dy, int sizeWidth, int sizeHeight)
            {
                if (edgeEffect.IsFinished)
                    return false;

                canvas.Translate(dx, dy);
                canvas.Rotate(rotation);
                edgeEffect.SetSize(sizeWidth, sizeHeight);
                var needsInvalidate = edgeEffect.Draw(canvas);
                canvas.RestoreToCount(restoreCount);

                return needsInvalidate;
            }

            // The conditions short-circuit, so after one effect reports it is still animating, the
            // rest are not drawn this frame; PostInvalidate then schedules the next frame.
            if (DrawEdgeEffect(_edgeEffects.Left, 270, PaddingLeft, PaddingTop + height, height, width)
             || DrawEdgeEffect(_edgeEffects.Top, 0, PaddingLeft, PaddingTop, width, height)
             || DrawEdgeEffect(_edgeEffects.Right, 90, PaddingLeft + width, PaddingTop, height, width)
             || DrawEdgeEffect(_edgeEffects.Bottom, 180, PaddingLeft + width, PaddingTop + height, width, height))
            {
                PostInvalidate();
            }
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // Both detectors must see every event, so both are called before the results are
            // combined.
            var scaleDetectorHandledEvent = _scaleGestureDetector.OnTouchEvent(e);
            var gestureDetectorHandledEvent = _gestureDetector.OnTouchEvent(e);

            switch (e.Action)
            {
                // The end of a gesture commits or discards the drawn zone, clears the pan state
                // and lets all glows fade.
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    OnDrawUpAction(e);
                    _isMoving = false;
                    _edgeEffects.OnReleaseAll();
                    break;
            }

            // Falls back to ImageView's own touch handling only when neither detector consumed the
            // event.
            return scaleDetectorHandledEvent || gestureDetectorHandledEvent || base.OnTouchEvent(e);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            _measuredHeight = MeasureSpec.GetSize(heightMeasureSpec);
            _measuredWidth = MeasureSpec.GetSize(widthMeasureSpec);

            // Adjusts the measured size to the drawable's aspect ratio. The drawable's longer side
            // fills the spec size and the other side is scaled by the same ratio. Example: a
            // 2000x1000 drawable with a 1000 px spec width gives ratio 2 and a measured size of
            // 1000x500.
            if (Drawable != null && Drawable.IntrinsicHeight > 0 && Drawable.IntrinsicWidth > 0)
            {
                var measuredDrawableWidth = _measuredWidth;
                var measuredDrawableHeight = _measuredHeight;

                if (Drawable.IntrinsicWidth > Drawable.IntrinsicHeight)
                {
                    // Dividing by 1 when the spec size is 0 avoids a division by zero.
                    var ratio = (float)Drawable.IntrinsicWidth / (_measuredWidth > 0 ? _measuredWidth : 1);
                    measuredDrawableHeight = (int)(Drawable.IntrinsicHeight / ratio);
                }
                else
                {
                    var ratio = (float)Drawable.IntrinsicHeight / (_measuredHeight > 0 ? _measuredHeight : 1);
                    measuredDrawableWidth = (int)(Drawable.IntrinsicWidth / ratio);
                }

                SetMeasuredDimension(measuredDrawableWidth, measuredDrawableHeight);
            }

            // Read back the final size, which is the adjusted one when the branch above ran,
            // before refitting the matrix and redrawing.
            _measuredWidth = MeasuredWidth;
            _measuredHeight = MeasuredHeight;
            UpdateMatrix();
            ReDrawImage();
        }

        /// <summary>
        /// Makes a mutable copy of the clean source, or of the displayed bitmap when no source was
        /// set, and paints every zone in the selection color. It then shows the copy and recycles
        /// the bitmap it replaced.
        /// </summary>
        private void ReDrawImage()
        {
            var bitmap = _originalBitmap?.Copy(Bitmap.Config.Argb8888, true) 
                ?? (Drawable as BitmapDrawable)?.Bitmap?.Copy(Bitmap.Config.Argb8888, true);

            if (bitmap is null) return;

            var canvas = new Canvas(bitmap);
            if (_zones?.Count > 0)
            {
                foreach (var zone in _zones)
                {
                    var rect = new RectF(zone.Left, zone.Top, zone.Right, zone.Bottom);
                    canvas.DrawRect(rect, _selectionPaint);
                }
            }

            // The old bitmap is recycled only after the new one is set, so it is not recycled
            // while still displayed.
            var oldImage = (Drawable as BitmapDrawable)?.Bitmap;
            SetImageBitmap(bitmap);
            if (oldImage is null) return;
            oldImage.Recycle();
        }

        /// <summary>
        /// Fits the drawable's minimum size into the measured view, centered and with its aspect
        /// kept, and resets both matrices to that fit, dropping any zoom or pan. Example: a
        /// 1000x500 drawable in a 500x500 view gets scale 0.5 and a 125 px downward offset.
        /// </summary>
        private void UpdateMatrix()
        {
            var drawableRectF = new RectF(0,
                0,
                Drawable?.MinimumWidth ?? 0,
                Drawable?.MinimumHeight ?? 0);
            var viewRectF = new RectF(
                0,
                0,
                _measuredWidth,
                _measuredHeight
            );

            var matrix = new Matrix();
            matrix.SetRectToRect(drawableRectF, viewRectF, Matrix.ScaleToFit.Center);

            // Separate copies, so later edits to the live matrix leave the original fit and the
            // matrix handed to ImageMatrix untouched.
            _currentMatrix = new Matrix(matrix);
            _originalMatrix = new Matrix(matrix);

            ImageMatrix = matrix;
        }

        private void ZonesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ReDrawImage();
        }

        /// <summary>
        /// Copies the values into the shared _currentMatrix instead of keeping the argument, then
        /// reassigns ImageMatrix so the view takes up the new transform.
        /// </summary>
        private void SetCurrentMatrix(Matrix matrix)
        {
            _currentMatrix.Set(matrix);
            ImageMatrix = _currentMatrix;
        }

        /// <summary>
        /// Starts a zone drag only when none is active and the touch lies inside the drawable's
        /// on-screen bounds. It snapshots the displayed bitmap and records the start point and
        /// pointer index. OnScroll calls it on every scroll event, so every call after the first
        /// returns false.
        /// </summary>
        private bool OnDrawDownAction(MotionEvent e)
        {
            if (_isDrawing)
                return false;

            // The drawable bounds are mapped through the live matrix so they can be compared with
            // view-space touch coordinates.
            var currentDrawableBounds = new RectF(Drawable.Bounds);
            _currentMatrix.MapRect(currentDrawableBounds);
            if (!currentDrawableBounds.Contains(e.GetX(), e.GetY()))
                return false;

            _isDrawing = true;
            _tempBitmap = ((BitmapDrawable)Drawable).Bitmap.Copy(Bitmap.Config.Argb8888, true);
            _drawingActionIndex = e.ActionIndex;
            _zoneStart.Set(e.GetX(), e.GetY());
            return true;
        }

        private bool OnDrawMoveAction(MotionEvent e)
        {
            if (!_isDrawing)
                return false;

            DrawRectangle(_selectionPaint, e.GetX(), e.GetY());
            return true;
        }

        /// <summary>
        /// Runs on every up or cancel event, but acts only when a drag is active and the lifting
        /// pointer index matches the one that started it.
        /// </summary>
        private void OnDrawUpAction(MotionEvent e)
        {
            if (!_isDrawing || e.ActionIndex != _drawingActionIndex)
                return;

            // The view-space drag is mapped back through the inverted live matrix, so the zone
            // stays fixed to the image under later zoom and pan. Example: with scale 2 and offset
            // (100,0), the view point (300,50) becomes (100,25).
            var rect = new RectF(_zoneStart.X, _zoneStart.Y, e.GetX(), e.GetY());
            var matrix = new Matrix();
            matrix.Set(_currentMatrix);
            matrix.Invert(matrix);
            matrix.MapRect(rect);

            // MapRect sets the result to the bounds of the mapped corners, so a drag up or to the
            // left still yields a positive width and height.
            var drawRect = new Rectangle((int)rect.Left, (int)rect.Top, (int)rect.Width(), (int)rect.Height());

            // A gesture that turned into a pan drops its preview by showing a copy of the
            // snapshot; otherwise the zone is added to the collection.
            if (_isMoving)
            {
                if (!_tempBitmap.IsRecycled)
                {
                    var newBitmap = _tempBitmap.Copy(Bitmap.Config.Argb8888, true);
                    var oldBitmap = ((BitmapDrawable)Drawable).Bitmap;
                    SetImageBitmap(newBitmap);

                    oldBitmap.Recycle();
                }
            }
            else
            {
                _zones.Add(drawRect);
            }

            // The snapshot is released here; the next drag takes a new one.
            _tempBitmap.Recycle();
            _isDrawing = false;
            _zoneStart.Set(0, 0);
        }

        /// <summary>
        /// Draws onto a fresh copy of the snapshot each time, so preview rectangles from the same
        /// drag do not pile up. Like OnDrawUpAction, it maps the rectangle into drawable
        /// coordinates with the inverted live matrix.
        /// </summary>
        private void DrawRectangle(Paint paint, float endX, float endY)
        {
            var bitmap = _tempBitmap.Copy(Bitmap.Config.Argb8888, true);
            var canvas = new Canvas(bitmap);
            var rect = new RectF(_zoneStart.X, _zoneStart.Y, endX, endY);
            var matrix = new Matrix();
            matrix.Set(_currentMatrix);
            matrix.Invert(matrix);
            matrix.MapRect(rect);
            canvas.DrawRect(rect, paint);

            var oldBitmap = ((BitmapDrawable)Drawable).Bitmap;
            SetImageBitmap(bitmap);
            oldBitmap.Recycle();
        }

        /// <summary>
        /// One edge glow per side; OnReleaseAll starts the fade of all four at once.
        /// </summary>
        private class RayPreviewEdgeEffects
        {
            public RayPreviewEdgeEffects(Context context)
            {
                Left = new EdgeEffect(context);
                Top = new EdgeEffect(context);
                Right = new EdgeEffect(context);
                Bottom = new EdgeEffect(context);
            }

            public EdgeEffect Left { get; }
            public EdgeEffect Top { get; }
            public EdgeEffect Right { get; }
            public EdgeEffect Bottom { get; }

            public void OnReleaseAll()
            {
                Left.OnRelease();
                Top.OnRelease();
                Right.OnRelease();
                Bottom.OnRelease();
            }
        }

        private class GestureListener : GestureDetector.SimpleOnGestureListener
        {
            private readonly RayPreviewImage _previewImageView;

            public GestureListener(RayPreviewImage view)
            {
                _previewImageView = view;
            }

            /// <summary>
            /// Toggles zoom. Any difference from the fit matrix resets to the fit. Otherwise the
            /// view zooms around the tap to the absolute scale MAX_SCALE, for example factor 12
            /// when the fit scale is 0.5.
            /// </summary>
            public override bool OnDoubleTap(MotionEvent e)
            {
                if (!_previewImageView.ImageMatrix.Equals(_previewImageView._originalMatrix))
                {
                    _previewImageView.SetCurrentMatrix(_previewImageView._originalMatrix);
                    return true;
                }

                var matrixValues = new float[9];
                _previewImageView._originalMatrix.GetValues(matrixValues);
                var maxScale = MAX_SCALE / matrixValues[Matrix.MscaleX];

                var matrix = new Matrix(_previewImageView._originalMatrix);
                matrix.PostScale(maxScale, maxScale, e.GetX(), e.GetY());

                _previewImageView.SetCurrentMatrix(matrix);

                return true;
            }

            /// <summary>
            /// Either drives a zone drag or pans the image. A one-finger scroll before any pan goes
            /// to drawing and returns false if it began outside the image. Two fingers, or any
            /// scroll after _isMoving is set, pans instead, clamping the shift so an image edge
            /// stops at the view edge while that side's glow is pulled.
            /// </summary>
            public override bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
            {
                if (_previewImageView.Drawable == null)
                    return false;

                if (!_previewImageView._isMoving && e2.PointerCount < 2)
                    return _previewImageView.OnDrawDownAction(e1)
                        || _previewImageView.OnDrawMoveAction(e2);

                _previewImageView._isMoving = true;
                var currentDrawableBounds = new RectF(_previewImageView.Drawable.CopyBounds());
                var matrix = new Matrix(_previewImageView._currentMatrix);
                matrix.MapRect(currentDrawableBounds);

                // The pull passed to OnPull is the scroll distance as a fraction of the drawable's
                // on-screen size.
                var distanceXNormalized = Math.Abs(distanceX) / currentDrawableBounds.Width();
                var distanceYNormalized = Math.Abs(distanceY) / currentDrawableBounds.Height();

                // handle left right edge effects
                if (distanceX > 0    // going left
                    && (currentDrawableBounds.Right - distanceX) < _previewImageView.Width)
                {
                    // Moving the content left would open a gap on the right, so the shift is cut
                    // to the remaining overhang, or to zero if the right edge is already inside.
                    // Example: Right 1100, Width 1000 and distanceX 150 give distanceX 100.
                    _previewImageView._edgeEffects.Right.OnPull(distanceXNormalized);
                    distanceX = currentDrawableBounds.Right < _previewImageView.Width ? 0 : currentDrawableBounds.Right - _previewImageView.Width;
                }
                else if (currentDrawableBounds.Left - distanceX > 0)   // going right
                {
                    // Moving right would pull the left edge inside, so distanceX becomes Left and
                    // the edge lands at 0. Example: Left -30 and distanceX -50 give -30.
                    _previewImageView._edgeEffects.Left.OnPull(distanceXNormalized);
                    distanceX = currentDrawableBounds.Left > 0 ? 0 : distanceX + (currentDrawableBounds.Left - distanceX);
                }
                else if (distanceX < 0 || distanceX > 0)
                {
                    // An ordinary horizontal pan lets both side glows fade.
                    _previewImageView._edgeEffects.Right.OnRelease();
                    _previewImageView._edgeEffects.Left.OnRelease();
                }

                // handle top bottom edge effects

                var isGoingDown = distanceY > 0;
                // Vertical clamping branches on which edges are already inside the view: both,
                // only the top, only the bottom, or neither.
                var isAtTop = currentDrawableBounds.Top >= 0;
                var isAtBottom = currentDrawableBounds.Bottom <= _previewImageView.Height;
                var futureBottom = currentDrawableBounds.Bottom - distanceY;
                var futureTop = currentDrawableBounds.Top - distanceY;

                // Image fits vertically: a move that would push one edge past the view is cut so
                // that edge lands exactly on the view edge.
                if (isAtTop && isAtBottom)
                {
                    if (isGoingDown && futureTop < 0)
                    {
                        _previewImageView._edgeEffects.Top.OnPull(distanceYNormalized);
                        distanceY = currentDrawableBounds.Top;
                    }
                    else if (!isGoingDown && futureBottom > _previewImageView.Height)
                    {
                        _previewImageView._edgeEffects.Bottom.OnPull(distanceYNormalized);
                        distanceY = currentDrawableBounds.Bottom - _previewImageView.Height;
                    }
                    else if (distanceY < 0 || distanceY > 0)
                    {
                        ReleaseTopAndBottomEdges();
                    }
                }
                else if (isAtTop)
                {
                    // Top already inside: an upward move is cut so the bottom lands on the view
                    // bottom, and a downward move is blocked with the top glow.
                    if (isGoingDown && futureBottom < _previewImageView.Height)
                    {
                        _previewImageView._edgeEffects.Bottom.OnPull(distanceYNormalized);
                        distanceY = currentDrawableBounds.Bottom - _previewImageView.Height;
                    }
                    else if (!isGoingDown)
                    {
                        _previewImageView._edgeEffects.Top.OnPull(distanceYNormalized);
                        distanceY = 0;
                    }
                    else if (distanceY < 0 || distanceY > 0)
                    {
                        ReleaseTopAndBottomEdges();
                    }
                }
                else if (isAtBottom)
                {
                    // Bottom already inside: an upward move is blocked with the bottom glow, and a
                    // downward move that would bring the top inside is cut so the top lands at 0.
                    if (isGoingDown)
                    {
                        _previewImageView._edgeEffects.Bottom.OnPull(distanceYNormalized);
                        distanceY = 0;
                    }
                    else if (futureTop > 0)
                    {
                        _previewImageView._edgeEffects.Top.OnPull(distanceYNormalized);
                        distanceY = currentDrawableBounds.Top;
                    }
                    else if (distanceY < 0 || distanceY > 0)
                    {
                        ReleaseTopAndBottomEdges();
                    }
                }
                else 
                {
                    // Both edges overhang: whichever edge would come inside is clamped to the
                    // matching view edge.
                    if (isGoingDown && futureBottom < _previewImageView.Height)
                    {
                        _previewImageView._edgeEffects.Bottom.OnPull(distanceYNormalized);
                        distanceY = currentDrawableBounds.Bottom - _previewImageView.Height;
                    }
                    else if (!isGoingDown && futureTop > 0)
                    {
                        _previewImageView._edgeEffects.Top.OnPull(distanceYNormalized);
                        distanceY = currentDrawableBounds.Top;
                    }
                    else if (distanceY < 0 || distanceY > 0)
                    {
                        ReleaseTopAndBottomEdges();
                    }
                }

                // Scroll distances are the previous position minus the current one, so translating
                // by their negation makes the content follow the finger.
                matrix.PostTranslate(-distanceX, -distanceY);

                _previewImageView.SetCurrentMatrix(matrix);
                return true;
            }

            private void ReleaseTopAndBottomEdges()
            {
                _previewImageView._edgeEffects.Top.OnRelease();
                _previewImageView._edgeEffects.Bottom.OnRelease();
            }
        }

        /// <summary>
        /// Pinch zoom around the gesture focus; on pinch end the scale is clamped between the
        /// original fit scale and MAX_SCALE.
        /// </summary>
        private class ScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener
        {
            private const float DEFAULT_SCALE_TRIGGER_DISTANCE = 15f;

            private readonly RayPreviewImage _previewImageView;
            private readonly float _scaleTriggerDistance;

            /// <summary>
            /// Span at the last applied scale step; it starts at 0, so the first step needs only a
            /// span above the trigger distance.
            /// </summary>
            private float _initialDistance;

            public ScaleListener(RayPreviewImage view)
            {
                _previewImageView = view;
                // Converts 15 dp to pixels; at density 2 this is 30 px.
                _scaleTriggerDistance = DEFAULT_SCALE_TRIGGER_DISTANCE * view.Context.Resources.DisplayMetrics.Density;
            }

            public override bool OnScale(ScaleGestureDetector detector)
            {
                if (_previewImageView.Drawable == null)
                    return false;

                if (!ShouldScale(detector))
                    return false;

                // A step is applied only after the span has changed by more than the trigger
                // distance since the last applied step.
                _initialDistance = detector.CurrentSpan;

                var scaleFactor = detector.ScaleFactor;

                var matrixValues = new float[9];
                _previewImageView._currentMatrix.GetValues(matrixValues);
                var matrix = new Matrix(_previewImageView._currentMatrix);
                matrix.PostScale(scaleFactor, scaleFactor, detector.FocusX, detector.FocusY);

                var drawableCurrentBounds = new RectF(_previewImageView.Drawable.CopyBounds());

                matrix.MapRect(drawableCurrentBounds);

                // Horizontal correction only: if zooming moved the left edge inside while the
                // right still overhangs, the image is shifted so Left is 0. The mirror case makes
                // Right equal the view width.
                var deltaX = 0f;

                if (drawableCurrentBounds.Left > 0 && drawableCurrentBounds.Right > _previewImageView.Width)
                {
                    deltaX = -drawableCurrentBounds.Left;
                }
                if (drawableCurrentBounds.Right < _previewImageView.Width && drawableCurrentBounds.Left < 0)
                {
                    deltaX = _previewImageView.Width - drawableCurrentBounds.Right;
                }

                matrix.PostTranslate(deltaX, 0);
                _previewImageView.SetCurrentMatrix(matrix);

                return true;
            }

            /// <summary>
            /// Clamps the final zoom. A scale above MAX_SCALE is rescaled around the last focus
            /// back to exactly MAX_SCALE, for example 8 times 0.75 gives 6. A scale below the fit
            /// scale snaps back to the original matrix.
            /// </summary>
            public override void OnScaleEnd(ScaleGestureDetector detector)
            {
                base.OnScaleEnd(detector);

                var matrixValues = new float[9];
                var originalMatrixValues = new float[9];

                _previewImageView._currentMatrix.GetValues(matrixValues);
                _previewImageView._originalMatrix.GetValues(originalMatrixValues);

                var currentScale = matrixValues[Matrix.MscaleX];

                // scaling beyond max scale
                if (currentScale > MAX_SCALE)
                {
                    var scale = MAX_SCALE / currentScale;
                    _previewImageView._currentMatrix.PostScale(scale, scale, detector.FocusX, detector.FocusY);
                    // Passing the live matrix to itself copies nothing new; the call just
                    // reassigns ImageMatrix so the view picks up the change.
                    _previewImageView.SetCurrentMatrix(_previewImageView._currentMatrix);
                }
                // scaling below min scale
                else if (currentScale < originalMatrixValues[Matrix.MscaleX])
                {
                    _previewImageView.SetCurrentMatrix(_previewImageView._originalMatrix);
                }
            }

            private bool ShouldScale(ScaleGestureDetector detector)
            {
                var distance = detector.CurrentSpan;

                // True when the current span differs from the last applied span by more than the
                // trigger distance.
                return Math.Abs(_initialDistance - distance) > _scaleTriggerDistance;
            }
        }
    }
}
