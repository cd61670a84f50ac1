/*
 * Compare field validator fixed to string values; it adds no members of its own.
 */
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Linq.Expressions;

namespace Discovery.Client.Components.Inputs.Validations;

public class StringCompareFieldValidator : CompareFieldValidator<string>
{
}
