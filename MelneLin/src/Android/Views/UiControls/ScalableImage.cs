/*
 * An image view that fits its picture into the view, then lets the user pinch to zoom between the
 * fitted size and five times it, and drag the zoomed image. All changes go to one matrix.
 * OnMeasure fits the picture and records its fitted size, OnScale multiplies the scale, OnTouch
 * adds drag offsets, and Translate then pulls the offset back into bounds. Drags are ignored while
 * a pinch is in progress and resume only with a new first touch.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace MelneLin.Android.Views.UiControls
{
    public class ScalableImage : ImageView, View.IOnTouchListener, GestureDetector.IOnGestureListener, GestureDetector.IOnDoubleTapListener, ScaleGestureDetector.IOnScaleGestureListener
    {
        private readonly ScaleGestureDetector _scaleGestureDetector;
        private readonly GestureDetector _gestureDetector;
        private readonly float _minScale;
        private readonly float _maxScale;
        private readonly Matrix _matrix;
        private readonly PointF _lastPoint;
        private readonly PointF _startPoint;

        /// <summary>
        /// Drag starts on the first touch, Scale when a pinch begins, and None after a pointer
        /// lifts.
        /// </summary>
        private TouchType _touchType;
        private float _lastScale;
        /// <summary>
        /// Size of the picture at scale 1 after fitting; multiplied by _lastScale it gives the
        /// current size on screen.
        /// </summary>
        private float _originWidth;
        private float _originHeight;
        private float _viewWidth;
        private float _viewHeight;

        public ScalableImage(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _scaleGestureDetector = new ScaleGestureDetector(context, this);
            _gestureDetector = new GestureDetector(context, this);
            _minScale = 1;
            _maxScale = 5;
            _matrix = new Matrix();
            _touchType = TouchType.None;
            _lastScale = 1f;
            _lastPoint = new PointF();
            _startPoint = new PointF();

            Clickable = true;

            SetScaleType(ScaleType.Matrix);
            SetOnTouchListener(this);

            ImageMatrix = _matrix;
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // Both detectors see every event first, so OnScaleBegin can switch to Scale before the
            // drag code below runs.
            _scaleGestureDetector.OnTouchEvent(e);
            _gestureDetector.OnTouchEvent(e);

            var pointF = new PointF(e.GetX(), e.GetY());

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    _lastPoint.Set(pointF);
                    _startPoint.Set(_lastPoint);
                    _touchType = TouchType.Drag;
                    break;
                case MotionEventActions.Move:
                    if (_touchType == TouchType.Drag)
                    {
                        // On an axis where the zoomed picture fits inside the view there is
                        // nothing to pan, so the move on that axis is dropped.
                        var deltaX = _originWidth * _lastScale <= _viewWidth ? 0 : pointF.X - _lastPoint.X;
                        var deltaY = _originHeight * _lastScale <= _viewHeight ? 0 : pointF.Y - _lastPoint.Y;

                        _matrix.PostTranslate(deltaX, deltaY);
                        Translate();
                        _lastPoint.Set(pointF.X, pointF.Y);
                    }
                    break;
                case MotionEventActions.PointerUp:
                    _touchType = TouchType.None;
                    break;
            }

            ImageMatrix = _matrix;

            // Returning false leaves the event to the view's own touch handling as well.
            return false;
        }

        /// <summary>
        /// The plain gesture callbacks all decline the event; only the scale callbacks act.
        /// </summary>
        public bool OnDown(MotionEvent e)
        {
            return false;
        }

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            return false;
        }

        public void OnLongPress(MotionEvent e)
        {
        }

        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            return false;
        }

        public void OnShowPress(MotionEvent e)
        {
        }

        public bool OnSingleTapUp(MotionEvent e)
        {
            return false;
        }

        public bool OnDoubleTap(MotionEvent e)
        {
            return false;
        }

        public bool OnDoubleTapEvent(MotionEvent e)
        {
            return false;
        }

        public bool OnSingleTapConfirmed(MotionEvent e)
        {
            return false;
        }

        public bool OnScaleBegin(ScaleGestureDetector detector)
        {
            _touchType = TouchType.Scale;
            return true;
        }

        public void OnScaleEnd(ScaleGestureDetector detector)
        {
        }

        public bool OnScale(ScaleGestureDetector detector)
        {
            var scaleFactor = detector.ScaleFactor;
            var prevScale = _lastScale;
            _lastScale *= scaleFactor;

            // The total scale is clamped and the step recomputed so it reaches the limit exactly:
            // at 4x a factor of 1.5 would give 6x, so the scale becomes 5x and the step becomes
            // 5/4 = 1.25.
            if (_lastScale > _maxScale)
            {
                _lastScale = _maxScale;
                scaleFactor = _maxScale / prevScale;
            }
            else if (_lastScale < _minScale)
            {
                _lastScale = _minScale;
                scaleFactor = _minScale / prevScale;
            }

            var focusX = detector.FocusX;
            var focusY = detector.FocusY;

            // While the zoomed picture fits the view in either direction, it scales about the
            // view's centre instead of about the fingers.
            if (_originWidth * _lastScale <= _viewWidth || _originHeight * _lastScale <= _viewHeight)
            {
                focusX = _viewWidth / 2;
                focusY = _viewHeight / 2;
            }

            _matrix.PostScale(scaleFactor, scaleFactor, focusX, focusY);
            Translate();

            return true;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            _viewWidth = MeasureSpec.GetSize(widthMeasureSpec);
            _viewHeight = MeasureSpec.GetSize(heightMeasureSpec);

            // The picture is fitted only at the minimum scale and only when a drawable with a
            // nonzero size exists, so a measure pass does not undo a zoom.
            if (_lastScale != _minScale || Drawable == null || Drawable.IntrinsicWidth == 0 || Drawable.IntrinsicHeight == 0)
            {
                return;
            }

            FitToScreen();
        }

        private void Translate()
        {
            var values = new float[9];
            _matrix.GetValues(values);

            // Entries 2 and 5 of Android's 3x3 matrix are the x and y translation.
            var translationX = values[2];
            var translationY = values[5];

            var fixedX = FixTranslation(translationX, _viewWidth, _originWidth * _lastScale);
            var fixedY = FixTranslation(translationY, _viewHeight, _originHeight * _lastScale);
            if (fixedX != 0 || fixedY != 0)
            {
                _matrix.PostTranslate(fixedX, fixedY);
            }
        }

        private float FixTranslation(float translation, float viewSize, float contentSize)
        {
            // Content smaller than the view may sit anywhere inside it, from 0 to viewSize minus
            // contentSize; larger content must cover the view, from viewSize minus contentSize to
            // 0. The return value is the shift that brings the translation back into that range:
            // view 1000, content 1500 and translation -600 give a range of -500 to 0 and a shift
            // of 100.
            var minTranslation = contentSize <= viewSize ? 0 : viewSize - contentSize;
            var maxTranslation = contentSize <= viewSize ? viewSize - contentSize : 0;

            if (translation < minTranslation)
            {
                return -translation + minTranslation;
            }

            if (translation > maxTranslation)
            {
                return -translation + maxTranslation;
            }
            return 0;
        }

        private void FitToScreen()
        {
            var drawableWidth = Drawable.IntrinsicWidth;
            var drawableHeight = Drawable.IntrinsicHeight;

            // The smaller ratio keeps the whole picture visible, and the leftover space is split
            // evenly: a 500x500 picture in a 1000x2000 view gets scale 2, no x offset and a y
            // offset of 500, so its fitted size is 1000x1000.
            var scale = Math.Min((float) _viewWidth / drawableWidth, (float) _viewHeight / drawableHeight);
            _matrix.SetScale(scale, scale);

            var translationY = (_viewHeight - scale * drawableHeight) / 2;
            var translationX = (_viewWidth - scale * drawableWidth) / 2;
            _matrix.PostTranslate(translationX, translationY);

            _originWidth = _viewWidth - 2 * translationX;
            _originHeight = _viewHeight - 2 * translationY;

            ImageMatrix = _matrix;
        }

        private enum TouchType
        {
            None,
            Drag,
            Scale
        }
    }
}
