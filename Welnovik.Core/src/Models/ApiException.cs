/*
 * An error reported by the API, holding its code string, message, HTTP status and optional details
 * of any shape. The constructor sets all of them, and they are read-only afterwards.
 */
using System;
using System.Text.Json;
using Welnovik.Core.Serialization;

namespace Welnovik.Core.Models;

public sealed class ApiException : Exception
{
    public string Code { get; }
    public object? Details { get; }
    public int HttpStatus { get; }

    public ApiException(string code, string message, int httpStatus, object? details = null) : base(message)
    {
        Code = code;
        HttpStatus = httpStatus;
        Details = details;
    }
}
