/*
 * Bindable scan settings whose setters each raise change notifications, with points per degree
 * linked to the two densities. Setting PointsPerDegree copies the value into both densities.
 * Setting either density copies its value back into PointsPerDegree but leaves the other density
 * as it was.
 */
using MvvmCross.ViewModels;

namespace MelneLin.Definitions.Models
{
    public class RayScanSettings : MvxNotifyPropertyChanged
    {
        private int _sensitivity;
        private int _pointsPerDegree;
        private int _horizontalDensity;
        private int _verticalDensity;
        private bool _isSoundsEnabled;
        private bool _isTexture;
        private bool _isTiltCorrection;
        private string _scanFileNameSuffix;

        /// <summary>
        /// All three linked values start at 20 so they agree; the other settings keep their type
        /// defaults of zero, false and null.
        /// </summary>
        public RayScanSettings()
        {
            _pointsPerDegree = 20;
            _horizontalDensity = 20;
            _verticalDensity = 20;
        }

        public int Sensitivity
        {
            get => _sensitivity;
            set => SetProperty(ref _sensitivity, value);
        }

        public int PointsPerDegree
        {
            get => _pointsPerDegree;
            set
            {
                // Stops when the value is unchanged, so no extra notifications or cascades fire.
                if (!SetProperty(ref _pointsPerDegree, value))
                {
                    return;
                }

                // Example: setting 30 sets both densities to 30. Each density setter then writes
                // 30 straight to the backing field and re-raises PointsPerDegree, which cannot
                // recurse because it bypasses this setter.
                VerticalDensity = value;
                HorizontalDensity = value;
            }
        }
        
        public int HorizontalDensity
        {
            get => _horizontalDensity;
            set
            {
                if (!SetProperty(ref _horizontalDensity, value))
                {
                    return;
                }

                _pointsPerDegree = value;
                RaisePropertyChanged(() => PointsPerDegree);
            }
        }

        public int VerticalDensity
        {
            get => _verticalDensity;
            set
            {
                if (!SetProperty(ref _verticalDensity, value))
                {
                    return;
                }

                _pointsPerDegree = value;
                RaisePropertyChanged(() => PointsPerDegree);
            }
        }

        public bool IsSoundsEnabled
        {
            get => _isSoundsEnabled;
            set => SetProperty(ref _isSoundsEnabled, value);
        }

        public bool IsTexture
        {
            get => _isTexture;
            set => SetProperty(ref _isTexture, value);
        }

        public bool IsTiltCorrection
        {
            get => _isTiltCorrection;
            set => SetProperty(ref _isTiltCorrection, value);
        }

        public string ScanFileNameSuffix
        {
            get => _scanFileNameSuffix;
            set => SetProperty(ref _scanFileNameSuffix, value);
        }
    }
}
