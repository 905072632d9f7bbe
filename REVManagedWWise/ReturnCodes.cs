/*
 * Named integer result codes, with zero meaning success and distinct codes for registry and
 * location lookup failures.
 */
using System.Resources;
using System.Windows.Forms;

using SolvoTra.Core.Data;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using Microsoft.Win32;

using NLog;

using EvriTec.Core;
using EvriTec.Core.Services;

using REV.Interface;
using REV.UI;

namespace REVManagedWWise
{
    enum ReturnCodes
    {
        Success = 0,
        FailedToFindRegistry = 1,
        FailedToFindLocation = 2,
        /// <summary>
        /// Value 3 is the highest defined code.
        /// </summary>
        Invalid = 3
    }
}
