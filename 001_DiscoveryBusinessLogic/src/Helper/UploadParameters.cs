/*
 * Two async callback types: one receives the current and total byte counts, and the other takes no
 * arguments.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components.Forms;

namespace Discovery.BusinessLogic.Helper;

public delegate Task UploadProgressDelegate(ulong currentBytes, ulong totalBytes);
public delegate Task UploadErrorDelegate();
