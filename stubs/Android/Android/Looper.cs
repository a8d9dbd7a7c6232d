// Stands in for Mono.Android's Android.OS.Looper: the main (UI) thread's message loop. Everything the
// app does on the UI thread (Forms.Init, pages, Device.BeginInvokeOnMainThread, timers, await
// continuations) runs here, one message at a time.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        public static Looper MainLooper { get; private set; }

        readonly Queue<Action> mensajes = new Queue<Action>();
        readonly object cerrojo = new object();
        Thread hilo;
        bool salir;
        int enCurso;      // messages being run plus async void methods not yet finished

        /// <summary>Run each time the queue has been emptied (Android's MessageQueue.IdleHandler).</summary>
        public event Action Idle;

        /// <summary>Called when a message throws; Android would end the app.</summary>
        public event Action<Exception> UnhandledException;

        public bool IsCurrentThread => Thread.CurrentThread == hilo;

        /// <summary>Starts a new main looper on its own thread and returns it once it runs.</summary>
        public static Looper PrepareMainLooper()
        {
            var looper = new Looper();
            var listo = new ManualResetEventSlim();
            looper.hilo = new Thread(() => { listo.Set(); looper.Loop(); }) { IsBackground = true, Name = "main" };
            MainLooper = looper;
            looper.hilo.Start();
            listo.Wait();
            return looper;
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            while (true)
            {
                Action mensaje;
                lock (cerrojo)
                {
                    while (mensajes.Count == 0 && !salir)
                        Monitor.Wait(cerrojo);
                    if (salir)
                        return;
                    mensaje = mensajes.Dequeue();
                    enCurso++;
                }
                try
                {
                    Ejecutar(mensaje);
                    bool vacia;
                    lock (cerrojo)
                        vacia = mensajes.Count == 0;
                    if (vacia && Idle != null)
                        Ejecutar(Idle);
                }
                finally
                {
                    Terminado();
                }
            }
        }

        void Ejecutar(Action accion)
        {
            try
            {
                accion();
            }
            catch (Exception e)
            {
                if (UnhandledException == null)
                    throw;
                UnhandledException(e);
            }
        }

        public void Post(Action mensaje)
        {
            lock (cerrojo)
            {
                mensajes.Enqueue(mensaje);
                Monitor.PulseAll(cerrojo);
            }
        }

        /// <summary>Runs the function on the UI thread and waits for its result.</summary>
        public T Invoke<T>(Func<T> funcion)
        {
            if (IsCurrentThread)
                return funcion();
            T resultado = default;
            Exception error = null;
            using (var hecho = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { resultado = funcion(); }
                    catch (Exception e) { error = e; }
                    finally { hecho.Set(); }
                });
                hecho.Wait();
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return resultado;
        }

        public void Invoke(Action accion) => Invoke(() => { accion(); return true; });

        /// <summary>Waits until no message is queued or running and every async void method started
        /// on the UI thread has finished (timers that are only waiting do not count), or until
        /// <paramref name="basta"/> holds while nothing is queued (e.g. a dialog waits for the person).
        /// Returns false when the time runs out first.</summary>
        public bool WaitIdle(TimeSpan tiempo, Func<bool> basta)
        {
            var limite = DateTime.UtcNow + tiempo;
            lock (cerrojo)
            {
                while (mensajes.Count > 0 || enCurso > 0)
                {
                    if (mensajes.Count == 0 && basta())
                        return true;
                    var resto = limite - DateTime.UtcNow;
                    if (resto <= TimeSpan.Zero)
                        return false;
                    Monitor.Wait(cerrojo, resto < TimeSpan.FromMilliseconds(50) ? resto : TimeSpan.FromMilliseconds(50));
                }
                return true;
            }
        }

        public void Quit()
        {
            lock (cerrojo)
            {
                salir = true;
                Monitor.PulseAll(cerrojo);
            }
        }

        internal void Empezado()
        {
            lock (cerrojo)
                enCurso++;
        }

        internal void Terminado()
        {
            lock (cerrojo)
            {
                enCurso--;
                Monitor.PulseAll(cerrojo);
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper looper;

            public LooperSynchronizationContext(Looper looper) { this.looper = looper; }

            public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => looper.Invoke(() => d(state));

            public override void OperationStarted() => looper.Empezado();

            public override void OperationCompleted() => looper.Terminado();

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
