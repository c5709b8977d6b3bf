// Stand-in for Acr.UserDialogs' configuration and result types, as the app builds and reads them.
using System;

namespace Acr.UserDialogs
{
    public enum InputType
    {
        Default,
        Email,
        Name,
        Number,
        DecimalNumber,
        Password,
        NumericPassword,
        Phone,
        Url
    }

    public enum MaskType
    {
        Black,
        Clear,
        Gradient,
        None
    }

    public enum ToastPosition
    {
        Bottom,
        Top
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
    }

    public class DatePromptResult
    {
        public DatePromptResult(bool ok, DateTime selectedDate)
        {
            Ok = ok;
            SelectedDate = selectedDate;
        }

        public bool Ok { get; }
        public DateTime SelectedDate { get; }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public string Placeholder { get; set; }
        public string Text { get; set; }
        public InputType InputType { get; set; }
        public bool IsCancellable { get; set; } = true;
        public int? MaxLength { get; set; }
        public Action<PromptResult> OnAction { get; set; }

        public PromptConfig SetTitle(string title) { Title = title; return this; }
        public PromptConfig SetMessage(string message) { Message = message; return this; }
        public PromptConfig SetOkText(string text) { OkText = text; return this; }
        public PromptConfig SetCancelText(string text) { CancelText = text; return this; }
        public PromptConfig SetPlaceholder(string placeholder) { Placeholder = placeholder; return this; }
        public PromptConfig SetText(string text) { Text = text; return this; }
        public PromptConfig SetInputMode(InputType inputType) { InputType = inputType; return this; }
        public PromptConfig SetCancellable(bool cancellable) { IsCancellable = cancellable; return this; }
        public PromptConfig SetMaxLength(int maxLength) { MaxLength = maxLength; return this; }
        public PromptConfig SetAction(Action<PromptResult> action) { OnAction = action; return this; }
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action)
        {
            Text = text;
            Action = action;
        }

        public string Text { get; }
        public Action Action { get; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public ActionSheetOption Cancel { get; set; }
        public System.Collections.Generic.List<ActionSheetOption> Options { get; } = new System.Collections.Generic.List<ActionSheetOption>();

        public ActionSheetConfig SetTitle(string title) { Title = title; return this; }
        public ActionSheetConfig SetMessage(string message) { Message = message; return this; }
        /// <summary>
        /// The icon argument is ignored here and in Add. Acr.UserDialogs keeps it on the option as
        /// its icon.
        /// </summary>
        public ActionSheetConfig SetCancel(string text = null, Action action = null, string icon = null) { Cancel = new ActionSheetOption(text ?? "Cancel", action); return this; }
        public ActionSheetConfig Add(string text, Action action = null, string icon = null) { Options.Add(new ActionSheetOption(text, action)); return this; }
    }

    public class ToastAction
    {
        public string Text { get; set; }
        public Action Action { get; set; }
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
        public System.Drawing.Color? BackgroundColor { get; set; }
        public System.Drawing.Color? MessageTextColor { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(2.5);
        public ToastPosition Position { get; set; }
        public ToastAction Action { get; set; }

        public ToastConfig SetDuration(TimeSpan? duration) { Duration = duration ?? Duration; return this; }
        public ToastConfig SetPosition(ToastPosition position) { Position = position; return this; }
        public ToastConfig SetAction(ToastAction action) { Action = action; return this; }
    }

    public class ProgressDialogConfig
    {
        public string Title { get; set; }
        public bool IsDeterministic { get; set; }
    }
}
