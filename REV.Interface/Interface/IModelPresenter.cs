/*
 * Contract for the presenter behind the model view. It is wired to the central presenter and an
 * IModelControl. It opens, saves and presents a Model and manages the accel, decel and idle
 * recordings and the pops loaded from files. The trim methods take a focused pop index and a float
 * value.
 */
using System;
using SolvoTra.Core.Data;
using SolvoTra.Core.Wave;



namespace REV.Interface
{
    public interface IModelPresenter : IDisposable
    {
        /// <summary>
        /// modelFileToOpen defaults to null, so a presenter can start without opening any file.
        /// </summary>
        void InitializePresenter(ICentralPresenter centralPresenter, IModelControl modelControl, string modelFileToOpen = null);


        // properties

        IModelControl Control { get; }

        bool OpenModel(string filename);  // returns false if user cancels
        void SaveModel(string asFilename);

        void PresentModel(Model model);

        void AssignAccel(string fileName);
        void AssignDecel(string fileName);

        bool PlayIdle(); // returns ok if a file is present

        void StopIdle();
        void AssignIdle(string fileName);

        void RemovePopFromSession(WaveData waveData);
        void AddPopFromFile(string fileName);
        void AddConcatPopsFromFile(string fileName);

        void SimulateCurrentModel();

        void LaunchRemapper();
        void OnExport();
        void ChangeTrimSensitivity(int focusedPop, float value);
        void ApplyTrimToPops(int focusedPop, float floatValue);
        void ApplyTrimToAllPops(float value);
    }
}
