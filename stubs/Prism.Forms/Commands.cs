// Stand-in for Prism.Core (Prism.Commands): no DelegateCommandBase/IActiveAware, ObservesCanExecute, CompositeCommand or async commands.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        readonly Action _execute;
        readonly Func<bool> _canExecute;
        readonly CommandNotifier _notifier = new CommandNotifier();

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true) { }

        /// <summary>
        /// Null delegates are accepted here and fail only when the command is used, while Prism's
        /// constructor throws ArgumentNullException.
        /// </summary>
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _execute = executeMethod;
            _canExecute = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged { add => _notifier.Changed += value; remove => _notifier.Changed -= value; }
        public bool CanExecute(object parameter) => _canExecute();
        public void Execute(object parameter) => _execute();

        /// <summary>
        /// Observing the same property twice adds a second watcher in this stub, while Prism throws
        /// an ArgumentException.
        /// </summary>
        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            _notifier.Observe(propertyExpression.Body);
            return this;
        }
    }

    public class DelegateCommand<T> : ICommand
    {
        readonly Action<T> _execute;
        readonly Func<T, bool> _canExecute;
        readonly CommandNotifier _notifier = new CommandNotifier();

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, _ => true) { }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _execute = executeMethod;
            _canExecute = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged { add => _notifier.Changed += value; remove => _notifier.Changed -= value; }
        public bool CanExecute(object parameter) => _canExecute(Convert(parameter));
        public void Execute(object parameter) => _execute(Convert(parameter));

        public DelegateCommand<T> ObservesProperty<TType>(Expression<Func<TType>> propertyExpression)
        {
            _notifier.Observe(propertyExpression.Body);
            return this;
        }

        /// <summary>
        /// Any T is accepted here, and null becomes default(T), while Prism's
        /// DelegateCommand&lt;T&gt; constructor throws when T is a non-nullable value type.
        /// </summary>
        static T Convert(object parameter) => parameter == null ? default : (T)parameter;
    }

    internal sealed class CommandNotifier
    {
        readonly SynchronizationContext _context = SynchronizationContext.Current;
        public event EventHandler Changed;

        public void Raise()
        {
            var handler = Changed;
            if (handler == null) return;
            if (_context != null && _context != SynchronizationContext.Current) _context.Post(_ => handler(this, EventArgs.Empty), null);
            else handler(this, EventArgs.Empty);
        }

        // () => A.B.C : watch A on the constant owner, then B on A's value, and so on.
        public void Observe(Expression body)
        {
            Node next = null;
            var e = body;
            while (e is MemberExpression m)
            {
                next = new Node(m.Member.Name, next, Raise);
                e = m.Expression;
            }
            next.Attach(((ConstantExpression)e).Value);
        }

        sealed class Node
        {
            readonly string _name;
            readonly Node _next;
            readonly Action _raise;
            INotifyPropertyChanged _owner;

            public Node(string name, Node next, Action raise) { _name = name; _next = next; _raise = raise; }

            public void Attach(object owner)
            {
                if (_owner != null) _owner.PropertyChanged -= OnChanged;
                _owner = owner as INotifyPropertyChanged;
                if (_owner != null) _owner.PropertyChanged += OnChanged;
                _next?.Attach(Value());
            }

            object Value() => _owner?.GetType().GetProperty(_name)?.GetValue(_owner);

            void OnChanged(object sender, PropertyChangedEventArgs e)
            {
                if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != _name) return;
                _next?.Attach(Value());
                _raise();
            }
        }
    }
}
