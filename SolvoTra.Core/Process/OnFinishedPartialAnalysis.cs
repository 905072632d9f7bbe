/*
 * Callback type that takes one PartialDocument and returns nothing.
 */
using SolvoTra.Core.Data;
namespace SolvoTra.Core.Process
{
    public delegate void OnFinishedPartialAnalysis(PartialDocument partialDocument);
    
    
}
