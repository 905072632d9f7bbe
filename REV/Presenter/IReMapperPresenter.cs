/*
 * Declares the ReMapper presenter's three actions: initialize, present and run.
 */
using SolvoTra.Forms;

namespace SolvoTra.Presenter
{
    public interface IReMapperPresenter
    {
        void Initialize();
        void Present();
        void Run();
    }
}
