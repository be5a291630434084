/*
 * Declares the callback signature for update-detection hints: a Type plus a message string, with
 * no return value.
 */
using System;

namespace UpdateDetection
{
    public delegate void UpdateDetectionHintHandel(Type type , string msg);
}
