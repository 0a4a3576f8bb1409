/*
 * Holds a single private integer id and has no other members.
 */
using UnityEngine;

public class LevelTemplate {

    int id;

}
