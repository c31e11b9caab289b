/*
 * Declares an empty _Imports class whose Execute does nothing; these using directives apply only
 * within this file.
 */
using System.Net.Http;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using CYRAREX.Components.Shared;
using CYRAREX.ItemManager;
namespace CYRAREX.ItemManager;

public class _Imports
{
    protected void Execute()
    {
    }
}
