using System;

namespace ZendaZa {
    /// <summary>
    /// An interface which provides access to automated steps
    /// </summary>
    public interface IAutomated : IDisposable {

        string Name { get; }
        string Version { get; }
        /// <summary>
        /// Steps are addressed by integer index, and each one reports its result as a string.
        /// </summary>
        void Init();
        string LoadProduct(string product);
        string GetStepInfo(int index);
        string RunStep(int index, object comm);
        void Release();
        void EndSequence();
    }


}
