/*
 * Wraps delegates as WPF ICommand objects in two forms: a generic one that casts the incoming
 * command parameter to T and hands it to both delegates, and a plain one that ignores the
 * parameter entirely.
 */
using System;
using System.Windows.Input;

namespace Ixdelia.E300T.Infrastructure.Components
{
   public class EDelegateCommand<T>:ICommand
   {
       private Action<T> _execute;
       private Func<T, bool> _canExecute;

       public event EventHandler CanExecuteChanged;

       /// <summary>
       /// 具体命令是否可以执行
       /// </summary>
       /// <param name="parameter">具体传递的参数</param>
       /// <returns>返回自定义实现方法执行的结果，当点击执行时会调用此方法</returns>
       public bool CanExecute(object parameter)
       {
          // A parameter that is not a T throws InvalidCastException here; a null parameter gives
          // null for a reference or nullable T, but throws NullReferenceException when T is a
          // non-nullable value type.
          return this._canExecute((T)parameter);
       }

       /// <summary>
       /// 当执行CanExecute返回值为True时，会执行该方法
       /// </summary>
       /// <param name="parameter">具体传递的参数</param>
       public void Execute(object parameter)
       {
           this._execute((T)parameter);
       }

       public EDelegateCommand(Action<T> execute, Func<T, bool> canExecute)
       {
           // Both delegates are kept as given and called directly by CanExecute and Execute, with
           // no default when either is null.
           this._execute = execute;
           this._canExecute = canExecute;
       }
    }

   public class EDelegateCommand : ICommand
   {
       private Action _execute;
       private Func<bool> _canExecute;

       /// <summary>
       /// 命令执行状态改变时触发的事件
       /// </summary>
       public event EventHandler CanExecuteChanged;

       /// <summary>
       /// 具体命令是否可以执行
       /// </summary>
       /// <param name="parameter">具体传递的参数</param>
       /// <returns>返回自定义实现方法执行的结果，当点击执行时会调用此方法</returns>
       public bool CanExecute(object parameter)
       {
          // The parameter is ignored, so the answer depends only on the stored delegate.
          return this._canExecute();
       }

       /// <summary>
       /// 当执行CanExecute返回值为True时，会执行该方法
       /// </summary>
       /// <param name="parameter">具体传递的参数</param>
       public void Execute(object parameter)
       {
           this._execute();
       }

       public EDelegateCommand(Action execute, Func<bool> canExecute)
       {
           this._execute = execute;
           this._canExecute = canExecute;
       }
    }
}
