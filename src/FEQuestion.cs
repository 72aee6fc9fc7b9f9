// The game's callers name the question dialog FEQuestion; its class is UIQuestion (UIQuestion.cs).
global using FEQuestion = UIQuestion;
