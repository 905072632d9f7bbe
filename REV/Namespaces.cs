// Namespaces the program's files import although nothing of theirs is used here
// (CentralPresenter: EvriTec.Core.Data; MainDialog: SolvoTra.Drawing).
namespace EvriTec.Core.Data
{
}

namespace SolvoTra.Drawing
{
}
