/*
 * Binds a byte array to an ImageView by passing it to Picasso, which loads the bytes into the
 * view.
 */
using System;
using Android.Content;
using Android.Widget;
using MelneLin.Android.Helpers;
using MvvmCross.Platforms.Android.Binding.Target;
using Microsoft.Extensions.Logging;
using Square.Picasso;

namespace MelneLin.Android.Bindings;

/// <summary>
/// Custom binding to set byte arrays as images.
/// </summary>
public class ByteImageBinding : MvxAndroidTargetBinding<ImageView, byte[]>
{
    private readonly ILogger<ByteImageBinding> _logger;

    public ByteImageBinding(ImageView target, ILogger<ByteImageBinding> logger)
        : base(target)
    {
        _logger = logger;
    }

    protected override void SetValueImpl(ImageView target, byte[] value)
    {
        try
        {
            Picasso.Get()
                .Load(target.Context, value)
                .Into(target);
        }
        catch (Exception exception)
        {
            // Any exception from the Picasso call is logged here rather than passed up to the
            // binding.
            _logger.LogError(exception, "Couldn't parse byte array to image");
        }
    }
}
