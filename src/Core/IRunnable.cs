/*
 * Gives each runnable a unique id at construction; RunnableThread.Run starts ThreadStart on a new
 * thread named after that id.
 */
using SolneZo.Core;
using SolneZo.Core.Async;

namespace SolneZo.Core
{
    public interface IRunnable
    {
        UUID Id { get; }
        void Run();
    }

    public abstract class Runnable : IRunnable
    {
        // IRunnable Public Members
        public UUID Id => _id;
        private UUID _id = UUID.CreateUnique();
    
        // Protected Constructor
        protected Runnable() {}
    
        // Implementations
        public abstract void Run();
    }

    public abstract class RunnableThread : Runnable
    {
        private System.Threading.Thread _thread;

        public abstract void ThreadStart();

        public override void Run()
        {
            // Only the first Run starts a thread; later calls do nothing, even after that thread
            // has finished.
            if (_thread == null)
            {
                _thread = new System.Threading.Thread(ThreadStart)
                {
                    Name = Id.ToString()
                };
                _thread.Start();
            }
        }
    }
}
